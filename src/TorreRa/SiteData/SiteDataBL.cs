/*
 * Builds a site data grid that places each parameter's value for the latest month beside its value
 * for an earlier month. ConvertToSiteDisplayModel awaits SiteDataWidgetCall, splits the rows by
 * month label, pairs them by parameter name and sorts the result by group and name. The two month
 * labels and the availability flag are instance fields set during the call and returned with the
 * grid. On empty or failing data the grid is empty and the labels keep their earlier values.
 */
using TorreRa.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TorreRa.SiteData
{
    public class SiteDataBL
    {
        #region LocalVariableDeclaration
        IList<usp_EDGE4_SiteDataWidgetGetData_Result> siteData;
        WebApiCall objWebApi = new WebApiCall();
        string CurYear = string.Empty;
        string Refyear = string.Empty;
        bool IsDataAvailable;

        #endregion

        /// <summary>
        /// Any exception in the fetch or grouping is swallowed: IsDataAvailable turns false, and
        /// whatever CombinedList holds so far is still sorted and returned.
        /// </summary>
        public async Task<SiteDataWidgetDisplayModel> ConvertToSiteDisplayModel(string siteRefNo, string time1,int LoginId)
        {
            IList<SiteDataGridDataModel> CurrentsiteDataList = new List<SiteDataGridDataModel>();
            IList<SiteDataGridDataModel> RefsiteDataList = new List<SiteDataGridDataModel>();
            IList<SiteDataGridDataModel> CombinedList = new List<SiteDataGridDataModel>();
            try
            {


                var model = await SiteDataWidgetCall(siteRefNo, time1,LoginId);
                if (model != null && model.Count > 0)
                {
                    IsDataAvailable = true;
                    // Labels use the invariant month abbreviation and two-digit year, so the
                    // string comparison below does not depend on server culture. The latest Time1
                    // gives the current label and the earliest the reference label; with a single
                    // month both labels match.
                    CurYear = Convert.ToDateTime(model.Max(p => p.Time1)).ToString("MMM yy",System.Globalization.CultureInfo.InvariantCulture);
                    Refyear = Convert.ToDateTime(model.Min(p => p.Time1)).ToString("MMM yy",System.Globalization.CultureInfo.InvariantCulture);



                    // Sorting by Time1 within each parameter puts that parameter's oldest
                    // reference row first, which is the one FirstOrDefault picks below.
                    model = model.OrderBy(p => p.ParameterName).ThenBy(p => p.Time1).ToList();


                    foreach (var item in model)
                    {
                        // Only rows whose label equals CurYear count as current; every other row
                        // goes to the reference list, so if rows span three months the middle
                        // month's rows count as reference too.
                        if (Convert.ToDateTime(item.Time1).ToString("MMM yy",System.Globalization.CultureInfo.InvariantCulture).Trim() == CurYear)
                        {
                            CurrentsiteDataList.Add(new SiteDataGridDataModel
                            {
                                GroupId = item.ParaGroupId,
                                ParameterName = item.ParameterName,
                                CurrentValue = Convert.ToString(item.Val) == "" ? "-" : item.Val
                            });
                        }
                        else
                        {
                            RefsiteDataList.Add(new SiteDataGridDataModel
                            {
                                GroupId = item.ParaGroupId,
                                ParameterName = item.ParameterName,
                                ReferenceValue = Convert.ToString(item.Val) == "" ? "-" : item.Val
                            });
                        }


                    }
                    // Each current row yields one grid row, whose reference value is the first
                    // reference row with the same parameter name, or "-" when there is none or it
                    // is empty.
                    foreach (var item in CurrentsiteDataList)
                    {
                        CombinedList.Add(new SiteDataGridDataModel
                        {
                            GroupId = item.GroupId,
                            ParameterName = Convert.ToString(item.ParameterName) == "" ? "-" : item.ParameterName,
                            CurrentValue = Convert.ToString(item.CurrentValue) == "" ? "-" : item.CurrentValue,
                            ReferenceValue = string.IsNullOrEmpty(RefsiteDataList.Where(p => p.ParameterName == item.ParameterName).Select(p => p.ReferenceValue).FirstOrDefault()) ? "-" : RefsiteDataList.Where(p => p.ParameterName == item.ParameterName).Select(p => p.ReferenceValue).FirstOrDefault()
                        });
                    }
                    var allParameterNames = model.Select(p => p.ParameterName).Distinct().ToList();
                    var combinedParameterNames = CombinedList.Select(p => p.ParameterName).Distinct().ToList();
                    // More distinct names in the raw data than in the grid means some parameters
                    // have only reference rows; these are added with a current value of "-". The
                    // Contains check adds a parameter with several reference rows once, from its
                    // earliest row.
                    if (allParameterNames.Count() > combinedParameterNames.Count())
                    {
                        foreach (var item in RefsiteDataList)
                        {
                            if (!CombinedList.Select(p => p.ParameterName).Contains(item.ParameterName))
                            {
                                CombinedList.Add(new SiteDataGridDataModel
                                {
                                    GroupId = item.GroupId,
                                    ParameterName = item.ParameterName,
                                    ReferenceValue = Convert.ToString(item.ReferenceValue) == "" ? "-" : item.ReferenceValue,
                                    CurrentValue = "-"
                                });
                            }
                        }
                        foreach (var item in CurrentsiteDataList)
                        {
                            if (!CombinedList.Select(p => p.ParameterName).Contains(item.ParameterName))
                            {
                                CombinedList.Add(new SiteDataGridDataModel
                                {
                                    GroupId = item.GroupId,
                                    ParameterName = item.ParameterName,
                                    CurrentValue =  Convert.ToString(item.CurrentValue) == "" ? "-" : item.CurrentValue,
                                    ReferenceValue = "-"
                                });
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
                IsDataAvailable = false;
            }
            // Final order is by GroupId, then ParameterName; this also runs after an empty or
            // failed fetch, on an empty list.
            CombinedList = CombinedList.OrderBy(p => p.GroupId).ThenBy(p => p.ParameterName).ToList();
            return new SiteDataWidgetDisplayModel()
            {
                ReferenceYear = Refyear,
                CurrentYear = CurYear,
                siteDataList = CombinedList,
                IsDataAvailable = IsDataAvailable
            };
        }

        /// <summary>
        /// Returns the widget rows parsed from the JSON body, or null when DoApiCall gives no
        /// response, which ConvertToSiteDisplayModel treats as no data.
        /// </summary>
        public async Task<IList<usp_EDGE4_SiteDataWidgetGetData_Result>> SiteDataWidgetCall(string siteRefNo, string time1, int LoginId)
        {

            string action = string.Format("api/SiteDataApi_M_1_0?siterefno={0}&time1={1}&loginid={2}", siteRefNo, time1, LoginId);
            var webApiResponseMassage = await objWebApi.DoApiCall(action, false);
            if (webApiResponseMassage != null)
            {
                var dataStr = await webApiResponseMassage.Content.ReadAsStringAsync();
                return Newtonsoft.Json.JsonConvert.DeserializeObject<IList<usp_EDGE4_SiteDataWidgetGetData_Result>>(dataStr);
            }
            else
            {
                return null;
            }
        }
    }
}
