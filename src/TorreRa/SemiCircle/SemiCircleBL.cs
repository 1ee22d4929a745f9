/*
 * Turns per-category site performance rows from a web API into the label list and segment series
 * for a semicircle chart. ConvertIntoSemiCircleDisplayModel awaits SemiCircleCall and then fills
 * two instance lists: semiCircleList for the labels and categorySeries for the chart segments. It
 * also sets isDataAvailable. A null, empty or failing fetch yields a fixed placeholder series
 * instead. The lists live on the instance and are not reset at the start of a call, so results
 * from an earlier call on the same object remain in them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorreRa.Models;
namespace TorreRa.SemiCircle
{
    public class SemiCircleBL
    {
        #region VariableDeclaration
        IList<SemiCircleDataModel> semiCircleList = new List<SemiCircleDataModel>();
        /// <summary>
        /// Chart segments: the colored entries' values plus a balancing "Empty" segment, or else a
        /// 25/25/50 placeholder.
        /// </summary>
        IList<CategoryModel> categorySeries = new List<CategoryModel>();
        WebApiCall objWebApi = new WebApiCall();
        bool isDataAvailable;
        #endregion
        /// <summary>
        /// Builds the model in a fixed order. First come colored entries for UtilityID 1 rows other
        /// than category 1, then segments from just those entries, then category 1 rows moved to
        /// the front, then other utilities' rows at the end. Taking the segments before the later
        /// passes keeps gray entries out of the chart.
        /// </summary>
        public async Task<SemiCircleDisplayModel> ConvertIntoSemiCircleDisplayModel(string siteRefNo, string dateOfInterest, int loginID,bool IsRenneren = false)
        {
            try {
                var siteData = await SemiCircleCall(siteRefNo, dateOfInterest, loginID, IsRenneren);
                if (siteData != null && siteData.Count > 0)
                {
                    isDataAvailable = true;
                    #region
                    // count walks SemiCircleColorList in step with the qualifying rows, so the
                    // first row gets the first color, the second the second, and so on.
                    var count = 0;
                    IList<string> ColorList = CommonBL.CommonBL.SemiCircleColorList;
                    foreach (var item in siteData.ToList().Where(p => p.CategoryID != 1 && p.UtilityID == 1))
                    {
                        // Math.Round with no mode rounds halves to even, so 2.5 becomes 2 and 3.5
                        // becomes 4.
                        semiCircleList.Add(new SemiCircleDataModel
                        {
                            CategoryID = Convert.ToInt16(item.CategoryID),
                            UtilityID = Convert.ToInt16(item.UtilityID),
                            Heading = Convert.ToString(item.CategoryName),
                            Value = Math.Round(Convert.ToDouble(item.ReportPeriodValue), 0),
                            UnitName = Convert.ToString(item.UnitText),
                            LabelColor = ColorList[count],
                            TooltipText = item.CategoryFullName
                        });
                        count++;
                    }
                    // Negative values become zero-width segments, while the label entry keeps the
                    // signed value.
                    categorySeries = semiCircleList.Select(p => new CategoryModel
                    {
                        Name = p.Heading,
                        Amount = p.Value>=0?p.Value:0,
                    }).ToList();
                    // Insert GHG emissions at the 0th index
                    foreach (var item in siteData.ToList().Where(p => p.CategoryID == 1))
                    {
                        // Each category 1 row is inserted at index 0, so with several of them the
                        // last one ends up first, ahead of all colored entries.
                        semiCircleList.Insert(0,new SemiCircleDataModel
                        {
                            CategoryID = Convert.ToInt16(item.CategoryID),
                            UtilityID = Convert.ToInt16(item.UtilityID),
                            Heading = Convert.ToString(item.CategoryName),
                            Value = Math.Round(Convert.ToDouble(item.ReportPeriodValue), 0),
                            UnitName = Convert.ToString(item.UnitText),
                            LabelColor = "#C6C5CB",
                            TooltipText = item.CategoryFullName
                        });
                    }
                    // Rows of every other utility go after the colored entries, in gray, and add
                    // nothing to the chart segments.
                    var siteDataFiltered = siteData.ToList().Where(p => p.UtilityID != 1);
                    foreach (var item in siteDataFiltered)
                    {
                        semiCircleList.Add(new SemiCircleDataModel
                        {
                            CategoryID = Convert.ToInt16(item.CategoryID),
                            UtilityID = Convert.ToInt16(item.UtilityID),
                            Heading = Convert.ToString(item.CategoryName),
                            Value = Math.Round(Convert.ToDouble(item.ReportPeriodValue), 0),
                            UnitName = Convert.ToString(item.UnitText),
                            LabelColor = "#C6C5CB",
                            TooltipText = item.CategoryFullName
                        });
                    }
                    var sumcount = categorySeries.Sum(p => p.Amount);
                    if (sumcount != 0)
                    {
                        // The "Empty" segment equals the sum of the real ones, so together they
                        // fill exactly half the total: amounts 30 and 70 give Empty 100 and a
                        // total of 200.
                        categorySeries.Add(new CategoryModel { Name = "Empty", Amount = (sumcount) });
                    }
                    else
                    {
                        // With nothing to draw, a placeholder replaces the series: the two 25s
                        // fill half of the 100 total and the 50 fills the other half, the same
                        // split as above.
                        categorySeries.Clear();
                        categorySeries.Add(new CategoryModel { Name = "", Amount = 25 });
                        categorySeries.Add(new CategoryModel { Name = "", Amount = 25 });
                        categorySeries.Add(new CategoryModel { Name = "", Amount = 50 });
                    }

                    #endregion

                }
                else
                {

                    isDataAvailable = false;
                    categorySeries.Clear();
                    categorySeries.Add(new CategoryModel { Name = "", Amount = 25 });
                    categorySeries.Add(new CategoryModel { Name = "", Amount = 25 });
                    categorySeries.Add(new CategoryModel { Name = "", Amount = 50 });

                }
            }
            catch
            {
                // Exceptions from the fetch, the JSON parsing or the conversion end here; the
                // placeholder segments are appended to categorySeries.
                isDataAvailable = false;
                categorySeries.Add(new CategoryModel { Name = "", Amount = 25 });
                categorySeries.Add(new CategoryModel { Name = "", Amount = 25 });
                categorySeries.Add(new CategoryModel { Name = "", Amount = 50 });
            }

            // For Renneren only entries with CategoryID 1 and UtilityID 1 are returned, while
            // categorySeries is left as built.
            return new SemiCircleDisplayModel()
            {
                categorySeries = this.categorySeries,
                semiCircleDataList = IsRenneren ? semiCircleList.Where(p => p.CategoryID == 1 && p.UtilityID == 1).ToList() : semiCircleList,
                isDataAvailable = this.isDataAvailable
            };
        }



        /// <summary>
        /// Returns the rows parsed from the JSON body, or null when DoApiCall gives no response,
        /// which the caller handles like an empty result.
        /// </summary>
        public async Task<IList<usp_EDGE4_getSitePerformanceSemiCircleData_Result>> SemiCircleCall(string siteRefNo, string dateOfInterest, int loginID,bool IsRenneren)
        {

            string action = string.Empty;
            // Only the endpoint differs between Renneren and other sites; the query parameters are
            // the same.
            if (IsRenneren)
            {
                #region For Renneren Site
                action = string.Format("api/SitePerformanceRennerenSemiCircleData?siterefno={0}&currentPeriod={1}&loginID={2}", siteRefNo, dateOfInterest, loginID);
                #endregion
            }
            else
            {
                #region For Other Sites
                action = string.Format("api/SitePerformanceSemiCircleApi?siterefno={0}&currentPeriod={1}&loginID={2}", siteRefNo, dateOfInterest, loginID);
                #endregion
            }
            var webApiResponse = await objWebApi.DoApiCall(action, false);
            if (webApiResponse != null)
            {
                var dataStr = await webApiResponse.Content.ReadAsStringAsync();
                return Newtonsoft.Json.JsonConvert.DeserializeObject<IList<usp_EDGE4_getSitePerformanceSemiCircleData_Result>>(dataStr);
            }
            else
            {
                return null;
            }

        }
    }
}
