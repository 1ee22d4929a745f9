/*
 * Fetches eco-eye rows from the web API and builds a chart model. It creates four series: usage
 * and temperature for the report date, and usage and temperature for the comparison period. Axis
 * bounds and header details come from the same rows. All results are held in instance fields
 * before being copied into the returned model. The fields are not reset on each call, so on a
 * failed or empty call an instance that succeeded before still carries the earlier titles, bounds
 * and series, with IsDataAvailable set to false.
 */
using TorreRa.Models;
using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace TorreRa.Ecoeye
{
    public class EcoEyeBL
    {
        private WebApiCall objWebApi = new WebApiCall();
        private string WidgetTitle = string.Empty;
        private string ReportUrl = string.Empty;
        private string Criteria = string.Empty;
        private string CompareDate = string.Empty;
        private string DailyComparisonText = string.Empty;

        private string ReportDate = string.Empty;
        private bool IsDataAvailable;
        private EcoEyeWidgetDisplayModel ecoEyeDisplayModel;

        private IList<EcoEyeDataModel> reportDateUsuageSeries = new List<EcoEyeDataModel>();
        private IList<EcoEyeDataModel> similarPeriodUsuageSeries = new List<EcoEyeDataModel>();
        private IList<EcoEyeDataModel> reportDateTempSeries = new List<EcoEyeDataModel>();
        private IList<EcoEyeDataModel> similarPeriodTempSeries = new List<EcoEyeDataModel>();
        private int CompareOptionID;
        private double MinTemp;
        private double MinConsumption;
        private double MaxConsumption;
        private double MaxTemp;

        /// <summary>
        /// Any exception from the fetch, the deserialisation or the value conversions is swallowed
        /// by the catch below. Such a failure is reported only through IsDataAvailable = false.
        /// </summary>
        public async Task<EcoEyeWidgetDisplayModel>  ConvertToEcoEyeDisplayModel(string siteRefNo, string dateOfInterest, int widgetSetupId, int LoginId)
        {
            try
            {
                IList<usp_EDGE4_EcoEyeWidgetGetData_Result1> lsteco = await EcoEyeWidgetCall(siteRefNo, dateOfInterest, widgetSetupId, LoginId);
                if (lsteco != null && lsteco.Count > 0)
                {
                    IsDataAvailable = true;

                    // These Max calls assume at least one row; the Count check above guarantees
                    // it.
                    double maxUsage = Convert.ToDouble(lsteco.Max(p => p.YesterdayUsage));
                    double maxPreviousUsage = Convert.ToDouble(lsteco.Max(p => p.PreviousConsumption));
                    double maxAvgTemp = Convert.ToDouble(lsteco.Max(p => p.YesterdayTemp));
                    double maxPreviousAvgTemp = Convert.ToDouble(lsteco.Max(p => p.PreviousTempData));
                    // The axis tops take the larger of the two periods' maxima plus fixed
                    // headroom. For example, usage maxima of 42 and 38 give 52, and temperature
                    // maxima of 21.5 and 23 give 25.
                    MaxConsumption = (maxUsage > maxPreviousUsage ? maxUsage : maxPreviousUsage) + 10;
                    MaxTemp = (maxAvgTemp > maxPreviousAvgTemp ? maxAvgTemp : maxPreviousAvgTemp) + 2;
                    // Each series has one point per row, keyed by time1 and rounded to one decimal
                    // place, so 12.34 becomes 12.3. All four series therefore share the same time
                    // axis.
                    reportDateUsuageSeries = lsteco.Select(p => new EcoEyeDataModel
                    {
                        TimeInterval = Convert.ToDateTime(p.time1),
                        Value = Math.Round(Convert.ToDouble(p.YesterdayUsage), 1)
                    }).ToList();

                    similarPeriodUsuageSeries = lsteco.Select(p => new EcoEyeDataModel
                    {
                        TimeInterval = Convert.ToDateTime(p.time1),
                        Value = Math.Round(Convert.ToDouble(p.PreviousConsumption), 1)
                    }).ToList();

                    reportDateTempSeries = lsteco.Select(p => new EcoEyeDataModel
                    {
                        TimeInterval = Convert.ToDateTime(p.time1),
                        Value = Math.Round(Convert.ToDouble(p.YesterdayTemp), 1)
                    }).ToList();

                    similarPeriodTempSeries = lsteco.Select(p => new EcoEyeDataModel
                    {
                        TimeInterval = Convert.ToDateTime(p.time1),
                        Value = Math.Round(Convert.ToDouble(p.PreviousTempData), 1)
                    }).ToList();

                    // The header fields and the minimum bounds are read only from the first row.
                    // Later rows are assumed to repeat them.
                    var obj = lsteco.Select(p => new
                    {
                        p.WidgetTitle,
                        p.ReportURL,
                        p.CompareDate,
                        p.time1,
                        p.MinConsumption,
                        p.MinTemp,

                    }).FirstOrDefault();

                    WidgetTitle = Convert.ToString(obj.WidgetTitle);
                    ReportUrl = Convert.ToString(obj.ReportURL);
                    // Both dates are formatted as two-digit day/month/year with the invariant
                    // culture, so the device locale does not change the output.
                    CompareDate = Convert.ToDateTime(obj.CompareDate).ToString("dd/MM/yy", System.Globalization.CultureInfo.InvariantCulture);
                    ReportDate = Convert.ToDateTime(obj.time1).ToString("dd/MM/yy", System.Globalization.CultureInfo.InvariantCulture);
                    MinTemp = Convert.ToDouble(obj.MinTemp);
                    MinConsumption = Convert.ToDouble(obj.MinConsumption);
                }
                else
                {
                    IsDataAvailable = false;
                }

            }
            catch (Exception)
            {
                IsDataAvailable = false;
            }
            // The model is built on every path, including failure, from whatever the fields
            // currently hold.
            var topGrid = new EcoEyeTopGridDisplayModel
            {
                WidgetTitle = WidgetTitle,
                ReportURL = ReportUrl,
                CompareDate = CompareDate,
                ReportDate = ReportDate
            };

            ecoEyeDisplayModel = new EcoEyeWidgetDisplayModel
            {
                topGridData = topGrid,
                MaximumConsumptionValue = MaxConsumption,
                MaximumTempValue = MaxTemp,
                MinimumConsumptionValue = MinConsumption,
                MinimumTempValue = MinTemp,
                ReportDateUsageSeries = reportDateUsuageSeries,
                SimilarPeriodSeries = similarPeriodUsuageSeries,
                ReportDateTempSeries = reportDateTempSeries,
                SimilarPeriodTempSeries = similarPeriodTempSeries,
                IsDataAvailable = IsDataAvailable
            };
            return ecoEyeDisplayModel;
        }

        /// <summary>
        /// Returns null when DoApiCall yields no response. The caller treats this the same as an
        /// empty list.
        /// </summary>
        public async Task<IList<usp_EDGE4_EcoEyeWidgetGetData_Result1>> EcoEyeWidgetCall(string siteRefNo, string dateOfInterest, int widgetSetupId, int LoginId)
        {
            IList<usp_EDGE4_EcoEyeWidgetGetData_Result1> rows;
            string apiUrl = string.Format("api/EcoEyeApi_M_1_0?siterefno={0}&dateOfInterest={1}&widgetsetupid={2}&loginid={3}", siteRefNo, dateOfInterest, widgetSetupId, LoginId);
            var result = await objWebApi.DoApiCall(apiUrl, false);
            if (result != null)
            {
                var resulttxt = await result.Content.ReadAsStringAsync();
                rows = JsonConvert.DeserializeObject<IList<usp_EDGE4_EcoEyeWidgetGetData_Result1>>(resulttxt);
            }
            else
            {
                rows = null;
            }
            return rows;
        }
    }


}
