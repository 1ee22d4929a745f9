/*
 * Builds the display model for a site generation widget. SiteGenerationWidgetCall fetches rows
 * from a web API as JSON. ConvertToSiteGenerationDisplayModel then reads header values from the
 * first row, formats a date range from the span of Time1, and splits the rows by device and
 * utility into two chart series. The results are stored in instance fields that the returned model
 * reads, so a call that finds no data or throws returns whatever those fields held from an earlier
 * call on the same instance, or null on a fresh one.
 */
using TorreRa.Models;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace TorreRa.SiteGeneration
{
    public class SiteGenerationBL
    {
        /// <summary>
        /// Set on every call: true once a non-empty row list has arrived, and false when the list
        /// is null or empty or when the conversion throws.
        /// </summary>
        bool IsDataAvailable;
        SiteGenerationTopGridModel topGridData;
        SiteGenerationAreaChartModel areaData;
        WebApiCall objWebApi = new WebApiCall();

        /// <summary>
        /// Any exception from the API call, deserialization or the conversions below is swallowed
        /// by the catch and reported only as IsDataAvailable being false.
        /// </summary>
        public async Task<SiteGenerationWidgetDisplayModel> ConvertToSiteGenerationDisplayModel(string siteRefNo, string dateOfInterest, int portfolioId, int WidgetId, int LoginId)
        {
            IList<GenerationData> generationData = new List<GenerationData>();
            IList<GenerationData> generationData1 = new List<GenerationData>();

            try
            {
                IList<usp_EDGE4_SiteGenerationGetWidgetData_Result> response = await SiteGenerationWidgetCall(siteRefNo, dateOfInterest, portfolioId, WidgetId, LoginId);
                if (response != null && response.Count > 0)
                {

                    IsDataAvailable = true;
                    // The header values come from the first row only, and later rows are not read
                    // for them.
                    var responsedata = response.Select(p => new
                    {
                        p.WidgetTitle,
                        p.MaxLoad,
                        p.TotalProduction,
                        p.Last30DaysAverage,
                        p.PreviousDay,
                        p.UtilityID,
                        p.SiteGenerationTypeID,
                        p.Unit,
                        p.GraphPeriodId
                    }).FirstOrDefault();
                    string pWidgetTitle = Convert.ToString(responsedata.WidgetTitle);
                    // A value that converts to an empty string is shown as a dash with leading
                    // spaces, so the grid shows a placeholder instead of a blank.
                    string MaxLoad = Convert.ToString(responsedata.MaxLoad) == "" ? "    -" : Convert.ToString(responsedata.MaxLoad);
                    string TotalProduction = Convert.ToString(responsedata.TotalProduction) == "" ? "   -" : Convert.ToString(responsedata.TotalProduction);
                    string Last30DaysAverage = Convert.ToString(responsedata.Last30DaysAverage) == "" ? "   -" : Convert.ToString(responsedata.Last30DaysAverage);
                    string pUnit = Convert.ToString(responsedata.Unit).Trim();
                    // The date is written as a two-digit day, an abbreviated English month and a
                    // two-digit year, using the invariant culture so the text does not change with
                    // the server's culture.
                    string pPreviousDayDate = Convert.ToDateTime(responsedata.PreviousDay).ToString("dd MMM yy", CultureInfo.InvariantCulture);
                    string pImageSourceTypeID = Convert.ToString(responsedata.SiteGenerationTypeID);

                    // Min and Max skip null Time1 values. If every row's Time1 is null, the .Value
                    // below throws and control lands in the catch.
                    var minTime1 = response.Min(p => p.Time1);
                    var maxTime1 = response.Max(p => p.Time1);
                    DateTime dtFrom = Convert.ToDateTime(minTime1.Value);
                    DateTime dtTo = Convert.ToDateTime(maxTime1.Value);
                    string dtOut = string.Empty;

                    // GraphPeriodId 1 shows only the earliest day, and 3 shows only its month and
                    // year. Any other id shows the earliest and latest day joined by " - ".
                    if (responsedata.GraphPeriodId == 1)
                        dtOut = dtFrom.ToString("dd MMM yy", CultureInfo.InvariantCulture);
                    else if (responsedata.GraphPeriodId == 3)
                        dtOut = dtFrom.ToString("MMM yy", CultureInfo.InvariantCulture);
                    else
                        dtOut = dtFrom.ToString("dd MMM yy", CultureInfo.InvariantCulture) + " - " + dtTo.ToString("dd MMM yy", CultureInfo.InvariantCulture);

                    topGridData = new SiteGenerationTopGridModel
                    {
                        WidgetTitle = pWidgetTitle,
                        MaxLoad = MaxLoad,
                        TotalProduction = TotalProduction,
                        Last30DaysAverage = Last30DaysAverage,
                        UnitName = pUnit,
                        PreviousDayDate = pPreviousDayDate,
                        ImageSourceTypeID = pImageSourceTypeID,
                        DateRange = dtOut,
                    };

                    // Ascending order means device 1, when present, is handled before any higher
                    // id.
                    var deviceIds = response.Select(p => p.IdPerDevice).Distinct().OrderBy(p => p);
                    foreach (var deviceId in deviceIds)
                    {
                        // Device 1's pass assigns its series outright, while other devices append.
                        // UtilityID 1 or 3 sends device 1 to series1, and any other value sends it
                        // to series2.
                        if (deviceId == 1)
                        {

                            var utilityId = response.Where(p => p.IdPerDevice == 1).Select(p => p.UtilityID).FirstOrDefault();
                            if (utilityId == 1 || utilityId == 3)
                            {
                                generationData = response.Where(p => p.IdPerDevice == 1).Select(p => new GenerationData
                                {
                                    TimeValue = Convert.ToString(p.Time1),
                                    Increament = Convert.ToDouble(p.Increment),
                                }).ToList();

                            }
                            else
                            {
                                generationData1 = response.Where(p => p.IdPerDevice == 1).Select(p => new GenerationData
                                {
                                    TimeValue = Convert.ToString(p.Time1),
                                    Increament = Convert.ToDouble(p.Increment),
                                }).ToList();

                            }
                        }
                        else
                        {
                            // Each other device is handled on its own pass: the UtilityID of its
                            // first row picks the series, and its rows are added after what that
                            // series already holds, so device 1's rows are kept.
                            var utilityId = response.Where(p => p.IdPerDevice == deviceId).Select(p => p.UtilityID).FirstOrDefault();
                            // Here only UtilityID 2 goes to series2 and every other value goes to
                            // series1, so a utility such as 4 lands in series2 for device 1 but in
                            // series1 for other devices. Example: device 1 with UtilityID 3,
                            // device 2 with 2 and device 3 with 1 give series1 as device 1's rows
                            // then device 3's rows, and series2 as device 2's rows.
                            if (utilityId == 2)
                            {
                                generationData1 = generationData1.Concat(response.Where(p => p.IdPerDevice == deviceId).Select(p => new GenerationData
                                {
                                    TimeValue = Convert.ToString(p.Time1),
                                    Increament = Convert.ToDouble(p.Increment),
                                })).ToList();

                            }
                            else
                            {
                                generationData = generationData.Concat(response.Where(p => p.IdPerDevice == deviceId).Select(p => new GenerationData
                                {
                                    TimeValue = Convert.ToString(p.Time1),
                                    Increament = Convert.ToDouble(p.Increment),
                                })).ToList();

                            }


                        }

                    }

                    // A series that no device fed stays an empty list rather than null.
                    areaData = new SiteGenerationAreaChartModel() { series1 = generationData, series2 = generationData1 };

                }
                else
                {
                    IsDataAvailable = false;
                }
            }
            catch
            {
                IsDataAvailable = false;
            }


            return new SiteGenerationWidgetDisplayModel
            {
                areaChartData = areaData,
                topGridData = topGridData,
                IsDataAvailable = IsDataAvailable,

            };
        }

        /// <summary>
        /// Returns null when DoApiCall gives no response. Otherwise the body is deserialized with
        /// Newtonsoft.Json, which also yields null for a JSON null body, and both cases reach the
        /// caller's no-data branch.
        /// </summary>
        public async Task<IList<usp_EDGE4_SiteGenerationGetWidgetData_Result>> SiteGenerationWidgetCall(string siteRefNo, string dateOfInterest, int portfolioId, int WidgetId, int LoginId)
        {

            string lstrappAPI_SiteGeneration = string.Format("api/SiteGenerationApi_M_1_0?siteRefNo={0}&dateOfInterest={1}&PortfolioId={2}&WidgetId={3}&loginId={4}",
                siteRefNo, dateOfInterest, portfolioId, WidgetId, LoginId);
            var response = await objWebApi.DoApiCall(lstrappAPI_SiteGeneration, false);
            if (response != null)
            {
                var jsonString = await response.Content.ReadAsStringAsync();

                return Newtonsoft.Json.JsonConvert.DeserializeObject<IList<usp_EDGE4_SiteGenerationGetWidgetData_Result>>(jsonString);
            }
            else return null;

        }
    }
}
