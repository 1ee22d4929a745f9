/*
 * Fetches one widget's readings from a web API and turns them into a display model.
 * EcoTrackWidgetCall builds a query string from site, widget, date and login, sends it through
 * WebApiCall and deserializes the JSON body into result rows, or returns null when no response
 * comes back. ConvertToEcoTrackDisplayModel awaits that call and splits each row into a profile
 * point and a device point on the same timestamp. It takes the title, report path and unit from
 * the first row and writes the span of timestamps as a text range, holding these in fields until
 * it builds the model.
 */
using TorreRa.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TorreRa.EcoTrack
{
    public class EcoTrackBL
    {
        #region varDeclaration
        /// <summary>
        /// Set true only when the API returned at least one row and the whole block converted
        /// without an exception; copied into the display model.
        /// </summary>
        private bool IsDataAvailable;
        private EcoTrackWidgetDisplayModel ecoTrackDisplayModel;
        private WebApiCall objWebApi = new WebApiCall();
        private string WidgetTitle = string.Empty;
        private string ReportUrl = string.Empty;
        private string DateRange = string.Empty;
        private string UnitName = string.Empty;
        #endregion

        /// <summary>
        /// Returns EcoTrackWidgetDisplayModel object to display data
        /// </summary>
        /// <param name="siteRefNo"></param>
        /// <param name="widgetSetupId"></param>
        /// <param name="dateOfInterest"></param>
        /// <returns></returns>
        public async Task<EcoTrackWidgetDisplayModel> ConvertToEcoTrackDisplayModel(string siteRefNo, int widgetSetupId, string dateOfInterest,int LoginId)
        {
            IList<EcoTrackDataModel> profileSeries = new List<EcoTrackDataModel>();
            IList<EcoTrackDataModel> DeviceSeries = new List<EcoTrackDataModel>();
            try
            {
                // A null result (no response) and an empty list both reach the else branch. Any
                // exception from the call, the JSON parsing or a Convert step lands in the catch
                // below, so the method still returns a model rather than throwing.
                IList<usp_EDGE4_EcoTrackWidgetGetData_Result> res = await EcoTrackWidgetCall(siteRefNo, widgetSetupId, dateOfInterest, LoginId);
                if (res != null && res.Count > 0)
                {
                    IsDataAvailable = true;
                    // Both series hold one point per row in row order, so the two lists share the
                    // same TimeInterval values index by index.
                    profileSeries = res.Select(p => new EcoTrackDataModel() { TimeInterval = Convert.ToDateTime(p.ProfileDateTime), Value = Convert.ToDouble(p.ProfileVal) }).ToList();
                    DeviceSeries = res.Select(p => new EcoTrackDataModel() { TimeInterval = Convert.ToDateTime(p.ProfileDateTime), Value = Convert.ToDouble(p.DeviceVal) }).ToList();
                    var WidgetData = res.Select(p => new { WidgetTitle = p.WidgetTitle, ReportUrl = p.ReportPath, UnitName=p.UnitName }).FirstOrDefault();
                    WidgetTitle = Convert.ToString(WidgetData.WidgetTitle);
                    ReportUrl = Convert.ToString(WidgetData.ReportUrl);
                    // The range uses the earliest and latest timestamps, not the first and last
                    // rows, so row order does not matter; the invariant culture fixes the month
                    // abbreviations in the "dd MMM yy (HH:mm) - dd MMM yy (HH:mm)" text.
                    DateTime MinDate = Convert.ToDateTime(res.Min(p => p.ProfileDateTime));
                    DateTime MaxDate = Convert.ToDateTime(res.Max(p => p.ProfileDateTime));
                    DateRange = MinDate.ToString("dd MMM yy (HH:mm)", System.Globalization.CultureInfo.InvariantCulture) + " - " + MaxDate.ToString("dd MMM yy (HH:mm)", System.Globalization.CultureInfo.InvariantCulture);
                    UnitName = Convert.ToString(WidgetData.UnitName);
                }
                else { IsDataAvailable = false; }
            }
            catch (Exception ex)
            {
                IsDataAvailable = false;
            }

            ecoTrackDisplayModel = new EcoTrackWidgetDisplayModel()
            {
                WidgetTitle = WidgetTitle,
                ReportURL = ReportUrl,
                DateRange = DateRange,
                UntiName=UnitName,
                ProfileSeries = profileSeries,
                DeviceSeries = DeviceSeries,
                IsDataAvailable = IsDataAvailable
            };
            return ecoTrackDisplayModel;
        }

        /// <summary>
        /// Calls Api and gets data
        /// </summary>
        /// <param name="siteRefNo"></param>
        /// <param name="widgetSetupId"></param>
        /// <param name="dateOfInterest"></param>
        /// <param name="LoginId"></param>
        /// <returns></returns>
        public async Task<IList<usp_EDGE4_EcoTrackWidgetGetData_Result>> EcoTrackWidgetCall(string siteRefNo, int widgetSetupId, string dateOfInterest,int LoginId)
        {
            // string.Format puts each value into the query string exactly as it was passed.
            string WebEcoTrackApi = string.Format("api/EcoTrackApi_M_1_0?siterefno={0}&widgetsetupid={1}&dateOfInterest={2}&loginid={3}", siteRefNo, widgetSetupId, dateOfInterest,LoginId);
            var response = await objWebApi.DoApiCall(WebEcoTrackApi, false);
            if (response != null)
            {
                var responseStr = await response.Content.ReadAsStringAsync();
                // The body must be a JSON array of rows; a literal null body gives null, which the
                // caller treats as no data.
                return Newtonsoft.Json.JsonConvert.DeserializeObject<IList<usp_EDGE4_EcoTrackWidgetGetData_Result>>(responseStr);
            }
            return null;

        }
    }
}
