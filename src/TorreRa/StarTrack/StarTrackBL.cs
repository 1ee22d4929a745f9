/*
 * Fetches StarTrack widget rows from a web API and shapes them into a display model with up to
 * five chart series, a scale, a title, a date range and target flags.
 * ConvertToStarTrackDisplayModel calls starTrackWidgetCall for the rows, writes its results into
 * the instance fields, then copies those fields into a new StarTrackWidgetDisplayModel. DateRange,
 * the scale, the titles and the Target flags are assigned only when usable data arrives. Otherwise
 * the returned model carries whatever those fields already held on this instance, with
 * IsDataAvailable false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TorreRa.Models;

namespace TorreRa.StarTrack
{
    public class StarTrackBL
    {
        WebApiCall objWebApi = new WebApiCall();
        bool IsDataAvailable;
        string WidgetTitle = string.Empty;
        string ReportUrl = string.Empty;
        string DateRange = string.Empty;
        string UnitName = string.Empty;
        StarTrackWidgetDisplayModel starTrackDisplayModel;
        double MinScale;
        double MaxScale;
        bool Target3;
        bool Target2;
        bool Target1;


        public async Task<StarTrackWidgetDisplayModel> ConvertToStarTrackDisplayModel(string siteRefNo, int widgetSetupId, string dateOfInterest, int LoginId)
        {
            // Five slots, one per series; a slot with no matching parameter stays null in the
            // returned model.
            var Series = new List<StarTrackDataModel>[5];
            try
            {
                var starTrackData = await starTrackWidgetCall(siteRefNo, widgetSetupId, dateOfInterest, LoginId);
                if (starTrackData != null && starTrackData.Count > 0)
                {
                    // Counts rows whose Val is null; when every row is null, e.g. 12 of 12, the
                    // data counts as unavailable even though rows came back.
                    int valueCount = 0;
                    foreach (var value in starTrackData)
                    {
                        if (value.Val == null)
                            valueCount++;
                    }
                    if (valueCount == starTrackData.Count)
                    {
                        IsDataAvailable = false;
                    }
                    else
                    {

                        IsDataAvailable = true;

                        // The date range spans only the MovingAnnualTotal rows; with none of them,
                        // Min throws and the catch marks the data unavailable.
                        DateTime mintime = starTrackData.Where(p => p.ParameterName == "MovingAnnualTotal").Min(p => Convert.ToDateTime(p.Time1, CultureInfo.CurrentCulture));
                        DateTime maxtime = starTrackData.Where(p => p.ParameterName == "MovingAnnualTotal").Max(p => Convert.ToDateTime(p.Time1, CultureInfo.CurrentCulture));

                        DateRange = mintime.ToString("MMM yy", CultureInfo.InvariantCulture) + " - " + maxtime.ToString("MMM yy", CultureInfo.CurrentCulture);

                        // Distinct compares the anonymous pairs by value, giving one series per
                        // OrderId and ParameterName pair, highest OrderId first. With seven pairs,
                        // the five highest fill slots 0 to 4 and the other two are counted but
                        // dropped.
                        var parameterNames = starTrackData.Select(p => new { p.OrderId, p.ParameterName }).Distinct().OrderByDescending(p => p.OrderId).ToList();
                        int count = 0;
                        foreach (var item in parameterNames)
                        {
                            if (count < 5)
                            {
                                Series[count] = starTrackData.Where(p => p.ParameterName == item.ParameterName).Select(p => new StarTrackDataModel
                                {
                                    ParameterName = item.ParameterName,
                                    TimeInterval = Convert.ToInt16(p.MonthOrder),
                                    Value = Convert.ToDouble(p.Val)
                                }).ToList();
                            }
                            count++;
                        }
                        // Report title, scale and widget title come from the first row only; the
                        // same columns on other rows are ignored.
                        var others = starTrackData.Select(p => new { p.ReportTitle, p.MinScale, p.MaxScale, p.WidgetTitle }).FirstOrDefault();

                        ReportUrl = Convert.ToString(others.ReportTitle);
                        // Only the minimum is floored, e.g. 3.7 becomes 3 while a maximum of 9.2
                        // stays 9.2.
                        MinScale = Math.Floor(Convert.ToDouble(others.MinScale));
                        MaxScale = Convert.ToDouble(others.MaxScale);

                        WidgetTitle = Convert.ToString(others.WidgetTitle);

                        // A series sets a Target flag when its first point's ParameterName is
                        // Target1, Target2 or Target3; nothing here sets a flag back to false.
                        foreach (var item in Series)
                        {
                            if (item != null)
                            {
                                if (item.Select(p => p.ParameterName).FirstOrDefault() == "Target1")
                                {
                                    Target1 = true;
                                }
                                if (item.Select(p => p.ParameterName).FirstOrDefault() == "Target2")
                                {
                                    Target2 = true;
                                }
                                if (item.Select(p => p.ParameterName).FirstOrDefault() == "Target3")
                                {
                                    Target3 = true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    IsDataAvailable = false;
                }
            }
            catch
            {
                // Any failure in fetching, parsing or converting lands here; slots of Series
                // filled before the failure are still returned.
                IsDataAvailable = false;
            }
            return starTrackDisplayModel = new StarTrackWidgetDisplayModel
            {
                Series = Series,
                Target1 = Target1,
                Target2 = Target2,
                Target3 = Target3,
                MinScale = MinScale,
                MaxScale = MaxScale,
                DateRange = DateRange,
                ReportURL = ReportUrl,
                WidgetTitle = WidgetTitle,
                IsDataAvailable = IsDataAvailable
            };
        }

        /// <summary>
        /// Puts the arguments into the query unescaped, so siteRefNo and dateOfInterest must
        /// already be URL-safe. Returns null when DoApiCall yields no response, which the caller
        /// treats as no data.
        /// </summary>
        public async Task<IList<usp_EDGE4_StarTrackGetWidgetData_M_1_0_Result>> starTrackWidgetCall(string siteRefNo, int widgetSetupId, string dateOfInterest, int LoginId)
        {
            var relativeUrl = string.Format("api/StarTrackApi_M_1_0?siterefno={0}&widgetsetupid={1}&dateOfInterest={2}&LoginId={3}", siteRefNo, widgetSetupId, dateOfInterest, LoginId);
            var apiResult = await objWebApi.DoApiCall(relativeUrl);

            if (apiResult != null)
            {
                var Details = await apiResult.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<IList<usp_EDGE4_StarTrackGetWidgetData_M_1_0_Result>>(Details);
            }
            else
            {
                return null;
            }
        }

    }
}
