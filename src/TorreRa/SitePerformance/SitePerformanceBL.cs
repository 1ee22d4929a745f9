/*
 * Turns site performance rows from a web API into chart-ready models.
 * ConvertIntoSitePerformanceDisplayObject stores the period, fetches rows and splits them: rows
 * with UnitTypeID 201 feed the line chart, and all other rows feed the column and bar charts. Each
 * builder leaves its result in an instance field, and the entry method then gathers those fields
 * into one display model. The column and line builders read the stored period, so it must be set
 * before they run, and state carries over between calls on the same instance. The other API
 * methods each build a query string, call the shared WebApiCall and deserialize JSON into a list;
 * ConvertToGraphData reshapes one of those lists into current and reference category series.
 */
using TorreRa.Models;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TorreRa.SitePerformance
{
    /// <summary>
    /// SitePerformanceBL has methods related to Site Performance.
    /// </summary>
    public class SitePerformanceBL
    {
        #region Private Members
        /// <summary>
        /// The single WebApiCall that all four API methods send their requests through.
        /// </summary>
        private WebApiCall objWebApi = new WebApiCall();
        /// <summary>
        /// Assigned only when a fetch returns rows, so an empty or null fetch returns whatever an
        /// earlier call on this instance left here, or null on a fresh instance.
        /// </summary>
        private SitePerformanceDisplayModel returnSiteData;
        /// <summary>
        /// Written by ConvertIntoSitePerformanceDisplayObject and read by the month-label loops of
        /// both the column and line builders, which rely on it having been set first.
        /// </summary>
        private string dateOfInterest = string.Empty;
        /// <summary>
        /// Output of BuildColumnChartSeries; null when that builder received no rows.
        /// </summary>
        private ColumnSeriesDisplayDataModel ColumnSeriesData;
        /// <summary>
        /// Output of BuildLineChartSeries; null when that builder received no rows.
        /// </summary>
        private LineSeriesDisplayDataModel LineSeriesData;
        /// <summary>
        /// Output of BuildBarSeries; null when that builder received no rows.
        /// </summary>
        private BarSeriesDisplayDataModel BarSeriesData;
        /// <summary>
        /// Parsed current-period line points; rebuilt only when the line builder receives rows, so
        /// otherwise they keep their earlier contents.
        /// </summary>
        private IList<SeriesModel> lineSeriesDataListCurrent;
        /// <summary>
        /// Parsed reference-period line points, with the same lifetime as the current list above.
        /// </summary>
        private IList<SeriesModel> lineSeriesDataListRef;

        #endregion

        #region Common Method
        /// <summary>
        /// Fetches the main graph rows and builds the column, line and bar data from them. A null
        /// or empty fetch skips every builder and returns the field's existing value.
        /// </summary>
        public async Task<SitePerformanceDisplayModel> ConvertIntoSitePerformanceDisplayObject(string siterefno, string CurrentPeriod, int LoginID, string UnitID, int CategoryID)
        {
            // Must happen before the builders run, because the column and line builders derive
            // their twelve month labels from this field.
            dateOfInterest = CurrentPeriod;

            // A null response from the API gives null here, and the check below treats that the
            // same as an empty list.
            IList<usp_EDGE4_getSitePerformanceMainGraphData_Result> resultSet = await SitePerformanceWidgetCall(siterefno, CurrentPeriod, LoginID, UnitID, CategoryID);

            if (resultSet != null && resultSet.Count > 0)
            {
                // Rows whose UnitTypeID is null also land in this list, so they count toward the
                // column and bar charts.
                List<usp_EDGE4_getSitePerformanceMainGraphData_Result> columnSeriesDataList = resultSet.Where(p => p.UnitTypeID != 201 || p.UnitTypeID == null).ToList();
                BuildColumnChartSeries(columnSeriesDataList);

                List<usp_EDGE4_getSitePerformanceMainGraphData_Result> temperatureDataList = resultSet.Where(p => p.UnitTypeID == 201).ToList();
                BuildLineChartSeries(temperatureDataList);

                // The bar chart totals the same non-201 rows that the column chart plots.
                BuildBarSeries(columnSeriesDataList);

                // Any of the three parts can be null when its subset of rows was empty, for
                // example ColumnSeriesData and BarSeriesData when every row has UnitTypeID 201.
                returnSiteData = new SitePerformanceDisplayModel
                {
                    ColumnSeriesData = ColumnSeriesData,
                    BarSeriesData = BarSeriesData,
                    LineSeriesData = LineSeriesData
                };
            }
            // See the field comment: without rows this is not a freshly built model.
            return returnSiteData;
        }
        #endregion

        #region Column Chart data Building
        /// <summary>
        /// Method to Construct Column chart from given data set
        /// </summary>
        /// <param name="columnSeriesDataList">List contains All Site Performance Column chart data</param>
        private void BuildColumnChartSeries(IList<usp_EDGE4_getSitePerformanceMainGraphData_Result> columnSeriesDataList)
        {
            /* Display Start Month name*/
            if (columnSeriesDataList.Count > 0)
            {
                // Twelve zero-valued placeholders, one per month label, which fix the order of the
                // final series.
                List<SeriesModel> columnEmptySeriesData = new List<SeriesModel>();
                List<SeriesModel> refSeriesData = new List<SeriesModel>();
                List<SeriesModel> currentSeriesData = new List<SeriesModel>();
                // Counts down so the oldest month comes first. For a period in March, i = 11 gives
                // April of the year before and i = 0 gives March. "MMM" uses the current culture's
                // abbreviations, which must match the first three letters of monthYearDate for the
                // matching below to work.
                for (int i = 11; i >= 0; i--)
                {
                    columnEmptySeriesData.Add(new SeriesModel()
                    {
                        monthNo = Convert.ToDateTime(dateOfInterest).AddMonths(-1 * i).ToString("MMM"),
                        ConsumptionValue = 0
                    });
                }
                // Rows are split by IsRefPeriod. Substring(0, 3) needs monthYearDate to be at
                // least three characters long.
                foreach (usp_EDGE4_getSitePerformanceMainGraphData_Result objResult in columnSeriesDataList)
                {
                    if (objResult.IsRefPeriod == false)
                    {
                        currentSeriesData.Add(new SeriesModel()
                        {
                            // Added because Month name coming like "January", Formateed to "Jan"
                            monthNo = objResult.monthYearDate.Substring(0, 3),
                            ConsumptionValue = Convert.ToDouble(objResult.Consumptionvalue)
                        });
                    }
                    else
                    {
                        refSeriesData.Add(new SeriesModel()
                        {
                            // Added because Month name coming like "January", Formateed to "Jan"
                            monthNo = objResult.monthYearDate.Substring(0, 3),
                            ConsumptionValue = Convert.ToDouble(objResult.Consumptionvalue)
                        });
                    }
                }
                // Lays out the current and reference series in the twelve-label order built above.
                List<SeriesModel> currentSeriesDataFinal = new List<SeriesModel>();
                List<SeriesModel> refSeriesDataFinal = new List<SeriesModel>();

                foreach (SeriesModel item in columnEmptySeriesData)
                {
                    /* If Current series dosen't contain the month */
                    if (!currentSeriesData.Select(p => p.monthNo).Contains(item.monthNo))
                    {
                        currentSeriesDataFinal.Add(new SeriesModel()
                        {
                            monthNo = item.monthNo,
                            ConsumptionValue = null
                        });
                    }
                    else
                    {
                        currentSeriesDataFinal.Add(currentSeriesData.Where(p => p.monthNo == item.monthNo).FirstOrDefault());
                    }

                    /* If Ref series dosen't contain the month */
                    if (!refSeriesData.Select(p => p.monthNo).Contains(item.monthNo))
                    {
                        refSeriesDataFinal.Add(new SeriesModel()
                        {
                            monthNo = item.monthNo,
                            ConsumptionValue = null
                        });
                    }
                    else
                    {
                        refSeriesDataFinal.Add(refSeriesData.Where(p => p.monthNo == item.monthNo).FirstOrDefault());
                    }
                }
                // All header text comes from the first row only; a null or empty UnitName becomes
                // an empty string.
                string categoryParameter = string.IsNullOrEmpty(columnSeriesDataList.Select(p => p.UnitName).FirstOrDefault()) ? string.Empty : columnSeriesDataList.Select(p => p.UnitName).FirstOrDefault();
                // A null name becomes an empty string before Trim.
                string UnitName = Convert.ToString(columnSeriesDataList.Select(p => p.DisplayUnitName).FirstOrDefault() ?? string.Empty).Trim();
                string CategoryLabelTxt = Convert.ToString(columnSeriesDataList.Select(p => p.DeviceCategoryName).FirstOrDefault() ?? string.Empty).Trim();
                // The heading follows the same first-row rule, with an empty string when it is
                // absent.
                string SubHeadingTxt = !string.IsNullOrEmpty(columnSeriesDataList.Select(p => p.DataHeadingText).FirstOrDefault()) ? columnSeriesDataList.Select(p => p.DataHeadingText).FirstOrDefault() : "";

                /* Data assinging */
                ColumnSeriesData = new ColumnSeriesDisplayDataModel
                {
                    CategoryLabelTxt = CategoryLabelTxt,
                    UnitName = UnitName,
                    CategoryParameter = categoryParameter,
                    SubHeadingTxt = SubHeadingTxt,
                    ColumnEmptySeriesData = columnEmptySeriesData,
                    ColumnCurrentSeriesData = currentSeriesDataFinal,
                    ColumnRefSeriesData = refSeriesDataFinal
                };
            }
            else
            {
                // Cleared so that a chart from an earlier call on this instance is not reused.
                ColumnSeriesData = null;
            }
        }
        #endregion

        #region Line Chart (Temperature-Current vs. Reference) Data Building
        /// <summary>
        /// Method to Construct Line chart from Given data set
        /// </summary>
        /// <param name="temperatureDataList">List contains Temperature only data</param>
        private void BuildLineChartSeries(IList<usp_EDGE4_getSitePerformanceMainGraphData_Result> temperatureDataList)
        {
            // Receives only the rows with UnitTypeID 201 that the entry method split off.
            if (temperatureDataList.Count > 0)
            {
                // New lists are created each time rows arrive, so points from an earlier call do
                // not mix in.
                lineSeriesDataListCurrent = new List<SeriesModel>();
                lineSeriesDataListRef = new List<SeriesModel>();
                foreach (usp_EDGE4_getSitePerformanceMainGraphData_Result objResultOfTemp in temperatureDataList)
                {
                    if (objResultOfTemp.IsRefPeriod == false)
                    {
                        // Convert.ToDateTime must parse the whole monthYearDate string to yield
                        // the two-digit "yy" year. Values are rounded to one decimal, so 21.46
                        // becomes 21.5.
                        lineSeriesDataListCurrent.Add(new SeriesModel()
                        {
                            // Added because Month name coming like "January", Formateed to "Jan"
                            monthNo = objResultOfTemp.monthYearDate.Substring(0, 3),
                            Year = int.Parse(Convert.ToDateTime(objResultOfTemp.monthYearDate).ToString("yy")),
                            ConsumptionValue = Math.Round(Convert.ToDouble(objResultOfTemp.Consumptionvalue), 1)
                        });
                    }
                    else
                    {
                        lineSeriesDataListRef.Add(new SeriesModel()
                        {
                            // Added because Month name coming like "January", Formateed to "Jan"
                            monthNo = objResultOfTemp.monthYearDate.Substring(0, 3),
                            Year = int.Parse(Convert.ToDateTime(objResultOfTemp.monthYearDate).ToString("yy")),
                            ConsumptionValue = Math.Round(Convert.ToDouble(objResultOfTemp.Consumptionvalue), 1)
                        });
                    }
                }

                // The same twelve-label scaffold as the column chart, again based on the stored
                // period.
                List<SeriesModel> columnEmptySeriesData = new List<SeriesModel>();
                for (int i = 11; i >= 0; i--)
                {
                    columnEmptySeriesData.Add(new SeriesModel()
                    {
                        monthNo = Convert.ToDateTime(dateOfInterest).AddMonths(-1 * i).ToString("MMM"),
                        ConsumptionValue = 0
                    });
                }

                List<SeriesModel> lineCurrentSeriesDataFinal = new List<SeriesModel>();
                List<SeriesModel> lineRefSeriesDataFinal = new List<SeriesModel>();
                // Matching is by month name alone, so the parsed Year plays no part in it. Gaps
                // get Year 0 and a null value.
                foreach (SeriesModel item in columnEmptySeriesData)
                {
                    if (!lineSeriesDataListCurrent.Select(p => p.monthNo).Contains(item.monthNo))
                    {
                        lineCurrentSeriesDataFinal.Add(new SeriesModel()
                        {
                            monthNo = item.monthNo,
                            Year = 0,
                            ConsumptionValue = null
                        });
                    }
                    else
                    {
                        lineCurrentSeriesDataFinal.Add(lineSeriesDataListCurrent.Where(p => p.monthNo == item.monthNo).FirstOrDefault());
                    }
                    if (!lineSeriesDataListRef.Select(p => p.monthNo).Contains(item.monthNo))
                    {
                        lineRefSeriesDataFinal.Add(new SeriesModel()
                        {
                            monthNo = item.monthNo,
                            Year = 0,
                            ConsumptionValue = null
                        });
                    }
                    else
                    {
                        lineRefSeriesDataFinal.Add(lineSeriesDataListRef.Where(p => p.monthNo == item.monthNo).FirstOrDefault());
                    }
                }

                /* Data assigning */
                LineSeriesData = new LineSeriesDisplayDataModel
                {
                    LineCurrentSeriesData = lineCurrentSeriesDataFinal,
                    LineRefSeriesData = lineRefSeriesDataFinal,
                    LineEmptySeriesData = columnEmptySeriesData
                };
            }
            else
            {
                // Cleared for the same reason as the column data.
                LineSeriesData = null;
            }
        }

        #endregion

        #region Bar Chart Building (DIVIDE CURRENT / REF)
        /// <summary>
        /// Method to Construct Bar chart from Given data set
        /// </summary>
        /// <param name="columnSeriesDataList">List contains Non-Temperatre Data</param>
        private void BuildBarSeries(IList<usp_EDGE4_getSitePerformanceMainGraphData_Result> columnSeriesDataList)
        {
            // Receives the same non-201 rows as the column chart.
            if (columnSeriesDataList.Count > 0)
            {
                List<BarSeriesModel> currentSeriesData = new List<BarSeriesModel>();
                List<BarSeriesModel> refSeriesData = new List<BarSeriesModel>();
                // Sums the current and reference rows separately and rounds each total to two
                // decimals. For example, rows of 120.456 and 30 give 150.456, which becomes
                // 150.46.
                double currentTotalConsumption = Math.Round(Convert.ToDouble(columnSeriesDataList.Where(p => p.IsRefPeriod == false).Sum(p => p.Consumptionvalue)), 2);
                double refTotalConsumption = Math.Round(Convert.ToDouble(columnSeriesDataList.Where(p => p.IsRefPeriod == true).Sum(p => p.Consumptionvalue)), 2);
                // Both the unit and the unit type come from the first row only.
                string unit = columnSeriesDataList.Select(p => p.UnitName).FirstOrDefault();
                string unitType = Convert.ToString(columnSeriesDataList.Select(p => p.UnitTypeID).FirstOrDefault());
                /* Suffix Unit name */
                if (!string.IsNullOrEmpty(unit))
                {
                    // This takes the text inside the first pair of parentheses, so "Electricity
                    // (kWh)" gives "kWh". A unit name without "(" is kept whole.
                    unit = unit.Contains("(") ? unit.Split('(')[1].Split(')')[0].Trim() : unit.Trim();
                }
                else
                {
                    // A null or empty unit name becomes an empty string, so BarSeriesUnit is never
                    // null.
                    unit = string.Empty;
                }

                /* Adding Current and Ref values */
                currentSeriesData.Add(new BarSeriesModel()
                {
                    TypeOfValue = "Current",
                    ConsumptionValue = currentTotalConsumption
                });

                refSeriesData.Add(new BarSeriesModel()
                {
                    TypeOfValue = "Reference",
                    ConsumptionValue = refTotalConsumption
                });
                /* Data assigning */
                BarSeriesData = new BarSeriesDisplayDataModel
                {
                    BarSeriesUnit = unit,
                    BarSeriesUnitType = unitType,
                    CurrentSeriesData = currentSeriesData,
                    RefSeriesData = refSeriesData
                };
            }
            else
            {
                // Cleared for the same reason as the other chart fields.
                BarSeriesData = null;
            }
        }
        #endregion

        #region Data from API

        /// <summary>
        /// Site Performance widget call this function to get DATA
        /// </summary>
        /// <param name="siterefno"></param>
        /// <param name="CurrentPeriod"></param>
        /// <param name="LoginID"></param>
        /// <param name="UnitID">For Chillers(meaning UnitType = 201) to avoid cross searching, We are sendin current unit</param>
        /// <param name="CategoryID"></param>
        /// <returns></returns>
        public async Task<IList<usp_EDGE4_getSitePerformanceMainGraphData_Result>> SitePerformanceWidgetCall(string siterefno, string CurrentPeriod, int LoginID, string UnitID, int CategoryID)
        {
            // string.Format inserts the values into the query exactly as given.
            string httpval = string.Format("api/SitePerformanceMainGraphData_M_1_0?siteRefNo={0}&CurrentPeriod={1}&LoginID={2}&UnitID={3}&CategoryID={4}", siterefno, CurrentPeriod, LoginID, UnitID, CategoryID);
            // A null response gives a null result. Nothing in this method catches exceptions, so
            // failures while reading or deserializing reach the caller.
            var res = await objWebApi.DoApiCall(httpval, false);
            if (res != null)
            {
                var content = await res.Content.ReadAsStringAsync();
                // Reads the body as text and deserializes it into the main graph row list.
                return JsonConvert.DeserializeObject<IList<usp_EDGE4_getSitePerformanceMainGraphData_Result>>(content);
            }
            return null;
        }

        /// <summary>
        /// Fetches the device categories for the site performance graph. Any exception is caught
        /// and returns null, just like a null response, so callers cannot tell a failure from a
        /// missing response.
        /// </summary>
        public async Task<IList<usp_EDGE4_getDeviceCategoriesForSitePerformanceGraph_Result>> SitePerformanceCategoryCall(int LoginID, int LicenseID, int UtilityID, bool IsAllUtility, string siterefno)
        {
            // The bool IsAllUtility is formatted as "True" or "False" in the query.
            string httpval = string.Format("api/SitePerformanceGraphApi?LoginID={0}&LicenseID={1}&UtilityID={2}&IsAllUtility={3}&siterefno={4}", LoginID, LicenseID, UtilityID, IsAllUtility, siterefno);
            try
            {
                var res = await objWebApi.DoApiCall(httpval, false);
                if (res != null)
                {
                    var content = await res.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<IList<usp_EDGE4_getDeviceCategoriesForSitePerformanceGraph_Result>>(content);
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Fetches the units for one category. It uses the same endpoint as the category call and
        /// differs only in its query parameters. Exceptions are not caught here.
        /// </summary>
        public async Task<IList<usp_EDGE4_getAllUnitListForSiteCategory_Result>> SitePerformanceUnitsCall(string siterefno, int CategoryID)
        {
            string httpval = string.Format("api/SitePerformanceGraphApi?siterefno={0}&CategoryID={1}", siterefno, CategoryID);
            var res = await objWebApi.DoApiCall(httpval, false);
            if (res != null)
            {
                var content = await res.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<IList<usp_EDGE4_getAllUnitListForSiteCategory_Result>>(content);
            }
            return null;
        }

        /// <summary>
        /// To get data from API
        /// </summary>
        /// <param name="siterefno"></param>
        /// <param name="startDate"></param>
        /// <param name="utilityID"></param>
        /// <returns></returns>
        public async Task<IList<usp_EDGE4_MARSSummaryReviewTrackingGraph_MVC_DynamicCategories_Result>> SitePerformanceWidgetGraphsCall(string siterefno, string startDate, int utilityID, bool isMonthly)
        {
            // Serves ConvertToGraphData, which catches any exception this throws.
            string httpval = string.Format("api/SitePerformanceGraphApi?siterefno={0}&startDate={1}&utilityID={2}&isMonthly={3}", siterefno, startDate, utilityID, isMonthly);
            var res = await objWebApi.DoApiCall(httpval, false);
            if (res != null)
            {
                var content = await res.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<IList<usp_EDGE4_MARSSummaryReviewTrackingGraph_MVC_DynamicCategories_Result>>(content);
            }
            return null;
        }
        #endregion

        #region New Dashboard
        /// <summary>
        /// Always returns a non-null model and reports through IsDataAvailable whether rows were
        /// converted.
        /// </summary>
        public async Task<ElectricityDisplayModel> ConvertToGraphData(string siteRefno, string dateOfInterest, int utilityID, bool isMonthly)
        {
            // The lists start empty, so a failed or empty fetch still returns empty series rather
            // than null.
            IList<ConsumptionModel> CurrentconsumptionSeries = new List<ConsumptionModel>();
            IList<ConsumptionModel> RefconsumptionSeries = new List<ConsumptionModel>();
            string unitname = string.Empty;
            // True only once rows arrive; a failure while converting them sets it back to false.
            bool isDataAvailable = false;
            try
            {
                // The dateOfInterest parameter hides the field of the same name. This method uses
                // the parameter and leaves the field unchanged.
                var dataResult = await SitePerformanceWidgetGraphsCall(siteRefno, dateOfInterest, utilityID, isMonthly);
                if (dataResult != null && dataResult.Count > 0)
                {
                    isDataAvailable = true;
                    // Takes the unit from the first row and adds a suffix, so "kWh" becomes
                    // "kWh/Cons. Day(s)" and a null unitName gives "/Cons. Day(s)".
                    unitname = dataResult.Select(p => p.unitName).FirstOrDefault() + "/Cons. Day(s)";
                    foreach (var item in dataResult)
                    {
                        // Rows are split by isReference and kept in arrival order per
                        // DeviceCategory. Unlike the month series, the two lists are not aligned
                        // to each other.
                        if (item.isReference == false)
                        {
                            CurrentconsumptionSeries.Add(new ConsumptionModel
                            {
                                DeviceCategory = item.DeviceCategory,
                                ConsumptionValue = Math.Round(Convert.ToDouble(item.ConsumptionValue), 1)
                            });
                        }
                        else
                        {
                            RefconsumptionSeries.Add(new ConsumptionModel
                            {
                                DeviceCategory = item.DeviceCategory,
                                ConsumptionValue = Math.Round(Convert.ToDouble(item.ConsumptionValue), 1)
                            });
                        }
                    }
                }
                else
                {
                    isDataAvailable = false;
                }
            }
            catch
            {
                // Rows added before the failure stay in the lists, and unitname may already be
                // set, even though IsDataAvailable ends up false.
                isDataAvailable = false;
            }
            // The returned model combines the unit label, both series and the availability flag,
            // whatever path was taken above.
            return new ElectricityDisplayModel
            {
                UnitName = unitname,
                CurrentConsumptionSeries = CurrentconsumptionSeries,
                RefConsumptionSeries = RefconsumptionSeries,
                IsDataAvailable = isDataAvailable
            };
        }
        #endregion
    }
}
