/*
 * Builds the display model for a savings donut-chart widget, at portfolio or site level, from
 * chart setups and chart data fetched from a web API. The result is a top chart plus a scroll list
 * of the setups not shown on top. Each Convert method loads the setup list when no setup id is
 * given and picks the default setup, or the given one. It then asks the matching Bind method for
 * chart series and builds the scroll list from the remaining setups. Bind and Convert methods pass
 * title, unit text, series and error message through instance fields as well as return values, so
 * an instance carries state between calls. A call with a nonzero setup id reuses the setup list
 * cached by an earlier call with id 0 on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorreRa.Models;
using System.Net.Http;
using Newtonsoft.Json;

namespace TorreRa.SavingsChart
{
    public class SavingsWidgetBL
    {
        private string DonutChartTitle = string.Empty;
        private string HeaderLabel = string.Empty;
        private string UnitName = string.Empty;
        private string MatType = string.Empty;
        private string errorMessage = string.Empty;
        /// <summary>
        /// Portfolio setup rows from the last call with setup id 0. Calls with a nonzero id read
        /// this cached list instead of refetching, so it is null until such a call has run.
        /// </summary>
        private IList<usp_EDGE4_GetPortfolioDonutChartSetupsForApp_Result> savingChartSetupData;
        /// <summary>
        /// Setups other than the one on the top chart; these feed the scroll list.
        /// </summary>
        private IList<usp_EDGE4_GetPortfolioDonutChartSetupsForApp_Result> savingChartSetupDataSorted;
        private IList<usp_EDGE4_GetPortfolioDonutChartSetupData_Result> savingsChartData;

        /// <summary>
        /// Site-level counterpart of the cached portfolio setup rows, filled only when the site
        /// method is called with setup id 0.
        /// </summary>
        private IList<usp_EDGE4_GetSiteDonutChartSetupsForApp_Result> savingChartSetupSiteData;
        private IList<usp_EDGE4_GetSiteDonutChartSetupsForApp_Result> savingChartSetupDataSiteLevelSorted;
        private IList<usp_EDGE4_GetSiteDonutChartSetupData_Result> savingsChartSiteLevelData;
        /// <summary>
        /// Set true when a setup list with rows is found and false otherwise; every Convert call
        /// overwrites it.
        /// </summary>
        private bool IsDataAvailable = false;
        /// <summary>
        /// Setup id of the chart shown on top; 0 when no setup row is marked default.
        /// </summary>
        private int DonutChartSetUpId = 0;
        /// <summary>
        /// Series for the top chart. The Bind methods replace it with a new list, or with null on
        /// failure, and the Convert methods then filter it, so both paths write this one field.
        /// </summary>
        private IList<SavingsChartSeries> SavingsList;
        private IList<SavingsChartSeries> SavingsListNew;
        /// <summary>
        /// Rebuilt from scratch by each scroll-list bind, and only when setup rows were found.
        /// </summary>
        private IList<ScrollGridModel> newScrollgridList;
        private WebApiCall objWebApi = new WebApiCall();

        /// <summary>
        /// To get Savings widget display data
        /// </summary>
        /// <param name="portfolioId"></param>
        /// <param name="dateOfInterest"></param>
        /// <param name="LoginId"></param>
        /// <param name="siteRefno"></param>
        /// <param name="DonutChartSetUpIdSelected"></param>
        /// <returns></returns>
        public async Task<SavingsWidgetDisplayModel> ConvertToSavingsWidgetObject(string portfolioId, string dateOfInterest, int LoginId, string siteRefno, int DonutChartSetUpIdSelected)
        {
            // Setup id 0 means the default chart is wanted, so only then is the setup list
            // fetched. A nonzero id selects another chart from the cached list.
            if (DonutChartSetUpIdSelected == 0)
            {
                savingChartSetupData = await SavingsSetupWidgetCall(portfolioId);
            }

            // With a null or empty setup list no chart is bound, yet the model below is still
            // built from the current field values.
            if (savingChartSetupData != null && savingChartSetupData.Count > 0)
            {
                IsDataAvailable = true;
                if (DonutChartSetUpIdSelected == 0)
                {
                    // FirstOrDefault over ints yields 0 when no row has IsDefault == 1, and the
                    // header label then becomes null.
                    DonutChartSetUpId = savingChartSetupData.Where(p => p.IsDefault == 1).Select(p => p.DonutChartSetupID).FirstOrDefault();
                    HeaderLabel = savingChartSetupData.Where(p => p.IsDefault == 1).Select(p => p.DataDisplayType).FirstOrDefault();
                }
                else
                {
                    DonutChartSetUpId = DonutChartSetUpIdSelected;
                    HeaderLabel =
                        savingChartSetupData.Where(p => p.DonutChartSetupID == DonutChartSetUpIdSelected).Select(p => p.DataDisplayType).FirstOrDefault();
                }

                if (DonutChartSetUpIdSelected == 0)
                {
                    // The scroll list holds every setup except the one on top: non-default rows
                    // when the id is 0, otherwise every row but the selected id. E.g. setups 5
                    // (default), 7 and 9 give 7 and 9 with id 0, or 5 and 9 with id 7.
                    savingChartSetupDataSorted = savingChartSetupData.Where(p => p.IsDefault != 1).ToList();
                }
                else
                {
                    savingChartSetupDataSorted = savingChartSetupData.Where(p => p.DonutChartSetupID != DonutChartSetUpIdSelected).ToList();
                }

                try
                {

                    // Reset before binding so unit text from an earlier call is not appended when
                    // this chart has no rows; the bind sets it only when data comes back.
                    UnitName = string.Empty;
                    SavingsList = await BindTopDonutChart(DonutChartSetUpId, dateOfInterest, LoginId, portfolioId);

                    // Negative section values are dropped. If the bind failed and returned null,
                    // Where throws ArgumentNullException here. The empty catch swallows it,
                    // leaving SavingsList null and the bind's error message in place.
                    SavingsList = SavingsList.Where(p => p.SectionValue >= 0).ToList();

                    // With no usable sections the title falls back to the setup row's title, since
                    // the bind only sets a title when it gets rows.
                    if (SavingsList.Count <= 0)
                    {
                        if (DonutChartSetUpIdSelected == 0)
                        {
                            DonutChartTitle = savingChartSetupData.Where(p => p.IsDefault == 1).Select(p => p.DonutChartTitle).FirstOrDefault();
                        }
                        else
                        {
                            DonutChartTitle = savingChartSetupData.Where(p => p.DonutChartSetupID == DonutChartSetUpIdSelected).Select(p => p.DonutChartTitle).FirstOrDefault();
                        }
                        errorMessage = "No data available";
                    }
                    else {
                        errorMessage = "";
                    }

                    // UnitName is nonempty only if the bind got rows, so the title gains a second
                    // line even when every section was negative and filtered out.
                    if (!string.IsNullOrEmpty(UnitName))
                    {
                        DonutChartTitle = DonutChartTitle + "\n" + UnitName;
                    }
                }
                catch {
                
                }
                //scrolllist binding
                BindScrollList(savingChartSetupDataSorted);
            }
            else
            {
                IsDataAvailable = false;
            }

            // The model is built on every path from the shared fields, so after an empty setup
            // list it carries whatever earlier calls on this instance left there, including the
            // scroll list.
            TopGridModel topGridData = new TopGridModel
            {
                HeaderLabel = HeaderLabel,
                DonutChartSetupID = DonutChartSetUpId,
                DonutChartTitle = DonutChartTitle,
                savingsChartSeries = SavingsList,
                ErrorMessage = errorMessage
            };

            return new SavingsWidgetDisplayModel { topGridData = topGridData, IsDataAvailable = IsDataAvailable, scrollgridList=newScrollgridList };
        }

        /// <summary>
        /// To get Savings widget Site level display data
        /// </summary>
        /// <param name="portfolioId"></param>
        /// <param name="dateOfInterest"></param>
        /// <param name="LoginId"></param>
        /// <param name="siteRefno"></param>
        /// <param name="DonutChartSetUpIdSelected"></param>
        /// <returns></returns>
        public async Task<SavingsWidgetDisplayModel> ConvertToSavingsWidgetObjectSiteLevel(string portfolioId, string dateOfInterest, int LoginId, string siteRefno, int DonutChartSetUpIdSelected)
        {
            // Same flow as the portfolio method, but the setup list is fetched by site reference
            // number and IsDefault is compared as a bool.
            if (DonutChartSetUpIdSelected == 0)
            {
                savingChartSetupSiteData = await SavingsSetupWidgetSiteLevelCall(siteRefno);
            }

            if (savingChartSetupSiteData != null && savingChartSetupSiteData.Count > 0)
            {
                IsDataAvailable = true;
                if (DonutChartSetUpIdSelected == 0)
                {
                    // Convert.ToInt16 limits the setup id to -32768..32767. A larger id throws
                    // OverflowException, and since this line is outside the try it reaches the
                    // caller. A missing default row converts to 0.
                    DonutChartSetUpId = Convert.ToInt16( savingChartSetupSiteData.Where(p => p.IsDefault == true).Select(p => p.DonutChartSetupID).FirstOrDefault());
                    HeaderLabel = savingChartSetupSiteData.Where(p => p.IsDefault == true).Select(p => p.DataDisplayType).FirstOrDefault();
                }
                else
                {
                    DonutChartSetUpId = DonutChartSetUpIdSelected;
                    HeaderLabel =
                        savingChartSetupSiteData.Where(p => p.DonutChartSetupID == DonutChartSetUpIdSelected).Select(p => p.DataDisplayType).FirstOrDefault();
                }

                if (DonutChartSetUpIdSelected == 0)
                {
                    savingChartSetupDataSiteLevelSorted = savingChartSetupSiteData.Where(p => p.IsDefault != true).ToList();
                }
                else
                {
                    savingChartSetupDataSiteLevelSorted = savingChartSetupSiteData.Where(p => p.DonutChartSetupID != DonutChartSetUpIdSelected).ToList();
                }

                try
                {

                    UnitName = string.Empty;
                    // Both portfolioId and siteRefno are passed on to the site data call.
                    SavingsList = await BindTopDonutChartSiteLevel(DonutChartSetUpId, dateOfInterest, LoginId, portfolioId, siteRefno);

                    // As at portfolio level, a null result from a failed bind makes Where throw
                    // into the empty catch below.
                    SavingsList = SavingsList.Where(p => p.SectionValue >= 0).ToList();

                    if (SavingsList.Count <= 0)
                    {
                        if (DonutChartSetUpIdSelected == 0)
                        {
                            DonutChartTitle = savingChartSetupSiteData.Where(p => p.IsDefault == true).Select(p => p.DonutChartTitle).FirstOrDefault();
                        }
                        else
                        {
                            DonutChartTitle = savingChartSetupSiteData.Where(p => p.DonutChartSetupID == DonutChartSetUpIdSelected).Select(p => p.DonutChartTitle).FirstOrDefault();
                        }
                        errorMessage = "No data available";
                    }
                    else
                    {
                        errorMessage = "";
                    }

                    if (!string.IsNullOrEmpty(UnitName))
                    {
                        DonutChartTitle = DonutChartTitle + "\n" + UnitName;
                    }
                }
                catch
                {

                }
                //scrolllist binding
                BindScrollListSiteLevel(savingChartSetupDataSiteLevelSorted);
            }
            else
            {
                IsDataAvailable = false;
            }

            TopGridModel topGridData = new TopGridModel
            {
                HeaderLabel = HeaderLabel,
                DonutChartSetupID = DonutChartSetUpId,
                DonutChartTitle = DonutChartTitle,
                savingsChartSeries = SavingsList,
                ErrorMessage = errorMessage
            };

            return new SavingsWidgetDisplayModel { topGridData = topGridData, IsDataAvailable = IsDataAvailable, scrollgridList = newScrollgridList };
        }

        /// <summary>
        /// The count check reads the field savingChartSetupData, while the loop iterates the
        /// parameter, which shadows the sorted-list field. The Convert method calls it only after
        /// finding rows, so the check passes there.
        /// </summary>
        public void BindScrollList(IList<usp_EDGE4_GetPortfolioDonutChartSetupsForApp_Result> savingChartSetupDataSorted)
        {
            newScrollgridList = new List<ScrollGridModel>();
            if (savingChartSetupData.Count > 0)
            {
                foreach (var item in savingChartSetupDataSorted)
                {
                    newScrollgridList.Add(
                    new ScrollGridModel
                    {
                        DonutChartSetupID = item.DonutChartSetupID,
                        DonutChartTitle = item.DonutChartTitle,
                        DeviceCategory = item.DeviceCategory
                    });
                }
            }
        }

        /// <summary>
        /// Here the count check is on the parameter itself, so a null list throws
        /// NullReferenceException. DeviceCategory is taken from UnitType, and each id goes through
        /// Convert.ToInt16 with the same -32768..32767 range.
        /// </summary>
        public void BindScrollListSiteLevel(IList<usp_EDGE4_GetSiteDonutChartSetupsForApp_Result> savingChartSetupDataSortedSiteLevel)
        {
            newScrollgridList = new List<ScrollGridModel>();
            if (savingChartSetupDataSortedSiteLevel.Count > 0)
            {
                foreach (var item in savingChartSetupDataSortedSiteLevel)
                {
                    newScrollgridList.Add(
                    new ScrollGridModel
                    {
                        DonutChartSetupID = Convert.ToInt16(item.DonutChartSetupID),
                        DonutChartTitle = item.DonutChartTitle,
                        DeviceCategory = item.UnitType
                    });
                }
            }
        }

        /// <summary>
        /// To bind the top donut chart
        /// </summary>
        /// <param name="DonutChartSetUpId"></param>
        /// <param name="dateOfInterest"></param>
        /// <param name="LoginId"></param>
        /// <param name="portfolioId"></param>
        /// <returns></returns>
        public async Task<IList<SavingsChartSeries>> BindTopDonutChart(int DonutChartSetUpId, string dateOfInterest, int LoginId, string portfolioId)
        {
            // A fresh list on each call, also stored in the shared SavingsList field that the
            // caller reads.
            SavingsList = new List<SavingsChartSeries>();
            // Any exception from the API call, JSON parsing, date parsing or the conversions lands
            // in the catch. There it becomes a null result plus the no-data message.
            try
            {
                savingsChartData = await SavingsDonutChartDataApiCall(DonutChartSetUpId, dateOfInterest, LoginId, portfolioId);

                if (savingsChartData != null && savingsChartData.Count > 0)
                {
                    // Title, unit and comparison type are read from the first row only; all rows
                    // are taken to share them.
                    DonutChartTitle = Convert.ToString(savingsChartData.Select(p => p.DonutChartTitle).FirstOrDefault()).Trim();
                    UnitName = Convert.ToString(savingsChartData.Select(p => p.UnitName).FirstOrDefault()).Trim();
                    MatType = Convert.ToString(savingsChartData.Select(p => p.DataComparisonType).FirstOrDefault()).Trim();

                    // Convert.ToDateTime parses dateOfInterest with the current culture, and "MMM
                    // yy" gives the abbreviated month name and two-digit year. A string that won't
                    // parse throws FormatException into the catch.
                    var result = Convert.ToDateTime(dateOfInterest).ToString("MMM yy");
                    // With comparison type A and unit U this yields "A - <MMM yy> U", which the
                    // caller appends as the title's second line.
                    UnitName = string.Format("{0} - {1} {2}", MatType, result, UnitName);

                    foreach (var item in savingsChartData)
                    {
                        // Values are rounded to two decimals, e.g. 3.14159 becomes 3.14; the
                        // caller removes negatives afterwards.
                        SavingsList.Add(
                        new SavingsChartSeries
                        {
                            SectionName = item.SectionName,
                            SectionValue = Math.Round(Convert.ToDouble(item.SectionValue), 2),
                        });
                    }
                }
                else
                {
                    // Null or empty data leaves SavingsList as an empty list rather than null, so
                    // the caller's filter runs and its fallback title applies.
                    errorMessage = "No data available";
                }
            }
            catch
            {
                SavingsList = null;
                errorMessage = "No data available";
            }

            return SavingsList;
        }

        /// <summary>
        /// To setup the widget for portfolio level
        /// </summary>
        /// <param name="portfolioId"></param>
        /// <returns></returns>
        public async Task<IList<usp_EDGE4_GetPortfolioDonutChartSetupsForApp_Result>> SavingsSetupWidgetCall(string portfolioId)
        {
            // portfolioId is inserted into the query string as given, without encoding.
            string url = string.Format("api/DonutChartsForPortfolioApi?portfolioId={0}", portfolioId);

            HttpResponseMessage objHttpResponseMessage = await objWebApi.DoApiCall(url, false);
            // Only a null response gives null. Any other response body is deserialized, and a body
            // that is not a JSON array of these rows makes JsonConvert throw. The caller runs this
            // outside its try, so that exception reaches the Convert method's caller.
            if (objHttpResponseMessage != null)
            {
                string responseString = await objHttpResponseMessage.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<IList<usp_EDGE4_GetPortfolioDonutChartSetupsForApp_Result>>(responseString);

            }

            return null;
        }

        /// <summary>
        /// To get Donutchart data
        /// </summary>
        /// <param name="donutChartSetupID"></param>
        /// <param name="currentMonth"></param>
        /// <param name="LoginID"></param>
        /// <param name="portfolioID"></param>
        /// <returns></returns>
        public async Task<IList<usp_EDGE4_GetPortfolioDonutChartSetupData_Result>> SavingsDonutChartDataApiCall(int donutChartSetupID, string currentMonth, int LoginID, string portfolioID)
        {

            // currentMonth receives the caller's dateOfInterest string unchanged.
            string url = string.Format("api/DonutChartApi?donutChartSetupID={0}&currentMonth={1}&LoginID={2}&portfolioID={3}", donutChartSetupID, currentMonth, LoginID, portfolioID);

            HttpResponseMessage objHttpResponseMessage = await objWebApi.DoApiCall(url, false);
            // A null response returns null, which the bind treats as no data; exceptions here are
            // caught by the bind's catch.
            if (objHttpResponseMessage != null)
            {
                string responseString = await objHttpResponseMessage.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<IList<usp_EDGE4_GetPortfolioDonutChartSetupData_Result>>(responseString);

            }

            return null;
        }

        /// <summary>
        /// To setup the widget for site level
        /// </summary>
        /// <param name="siteRefno"></param>
        /// <returns></returns>
        public async Task<IList<usp_EDGE4_GetSiteDonutChartSetupsForApp_Result>> SavingsSetupWidgetSiteLevelCall(string siteRefno)
        {
            // The site setup list comes from the same DonutChartApi route as chart data, with only
            // siterefno in the query.
            string url = string.Format("api/DonutChartApi?siterefno={0}", siteRefno);

            HttpResponseMessage objHttpResponseMessage = await objWebApi.DoApiCall(url, false);
            // Exceptions here propagate through the site Convert method, which calls this outside
            // its try.
            if (objHttpResponseMessage != null)
            {
                string responseString = await objHttpResponseMessage.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<IList<usp_EDGE4_GetSiteDonutChartSetupsForApp_Result>>(responseString);

            }

            return null;
        }

        /// <summary>
        /// To bind the top donut chart
        /// </summary>
        /// <param name="DonutChartSetUpId"></param>
        /// <param name="dateOfInterest"></param>
        /// <param name="LoginId"></param>
        /// <param name="portfolioId"></param>
        /// <returns></returns>
        public async Task<IList<SavingsChartSeries>> BindTopDonutChartSiteLevel(int DonutChartSetUpId, string dateOfInterest, int LoginId, string portfolioId,string siterefno)
        {
            // Mirrors the portfolio bind with site rows. It writes DonutChartTitle, UnitName and
            // MatType for the caller and returns null with the no-data message on any exception.
            SavingsList = new List<SavingsChartSeries>();
            try
            {
                savingsChartSiteLevelData = await SavingsDonutChartDataApiSiteLevelCall(DonutChartSetUpId, dateOfInterest, LoginId, portfolioId,siterefno);

                if (savingsChartSiteLevelData != null && savingsChartSiteLevelData.Count > 0)
                {
                    DonutChartTitle = Convert.ToString(savingsChartSiteLevelData.Select(p => p.DonutChartTitle).FirstOrDefault()).Trim();
                    UnitName = Convert.ToString(savingsChartSiteLevelData.Select(p => p.UnitName).FirstOrDefault()).Trim();
                    MatType = Convert.ToString(savingsChartSiteLevelData.Select(p => p.DataComparisonType).FirstOrDefault()).Trim();

                    // Same culture-based parse and "MMM yy" formatting as the portfolio bind, with
                    // a parse failure landing in the catch.
                    var result = Convert.ToDateTime(dateOfInterest).ToString("MMM yy");
                    UnitName = string.Format("{0} - {1} {2}", MatType, result, UnitName);

                    foreach (var item in savingsChartSiteLevelData)
                    {
                        SavingsList.Add(
                        new SavingsChartSeries
                        {
                            SectionName = item.SectionName,
                            SectionValue = Math.Round(Convert.ToDouble(item.SectionValue), 2),
                        });
                    }
                }
                else
                {
                    errorMessage = "No data available";
                }
            }
            catch
            {
                SavingsList = null;
                errorMessage = "No data available";
            }

            return SavingsList;
        }

        /// <summary>
        /// To get donutchart data for site level
        /// </summary>
        /// <param name="donutChartSetupID"></param>
        /// <param name="currentMonth"></param>
        /// <param name="LoginID"></param>
        /// <param name="portfolioID"></param>
        /// <returns></returns>
        public async Task<IList<usp_EDGE4_GetSiteDonutChartSetupData_Result>> SavingsDonutChartDataApiSiteLevelCall(int donutChartSetupID, string currentMonth, int LoginID, string portfolioID,string siterefno)
        {

            // Same query as the portfolio data call, plus siterefno.
            string url = string.Format("api/DonutChartApi?donutChartSetupID={0}&currentMonth={1}&LoginID={2}&portfolioID={3}&siterefno={4}", donutChartSetupID, currentMonth, LoginID, portfolioID,siterefno);

            HttpResponseMessage objHttpResponseMessage = await objWebApi.DoApiCall(url, false);
            // A null response returns null; read or JSON failures surface in the site bind's
            // catch.
            if (objHttpResponseMessage != null)
            {
                string responseString = await objHttpResponseMessage.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<IList<usp_EDGE4_GetSiteDonutChartSetupData_Result>>(responseString);

            }

            return null;
        }
    }
}
