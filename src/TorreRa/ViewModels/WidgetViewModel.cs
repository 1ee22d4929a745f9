/*
 * Turns alert, savings and settings data fetched through a single StorageAPI instance into the
 * lists, summaries, PDF outputs and web links the widgets display. Alert methods either pass
 * straight to the EcoAlerts service or reshape its result, for example grouping alerts per site or
 * rounding thresholds and percentages. Eco savings rows are kept in a per-day cache, so repeated
 * requests for a period type on the same day skip the service. GetAlertURLForGraph combines the
 * alert, its alarm setup and the cached menu links to pick a graph type, start date and device
 * lists, then encodes them into one consumption graph URL.
 */
using TorreRa.Interfaces;
using TorreRa.Helpers;
using TorreRa.Models;
using TorreRa.Storage;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace TorreRa.ViewModels
{
    /// <summary>
    /// Holds state between calls: the last alert list, the eco savings cache with its day stamp,
    /// and the menu links fetched on the first graph URL request. One instance should therefore be
    /// reused so those caches take effect.
    /// </summary>
    public class WidgetViewModel
    {
        /// <summary>
        /// Every service call in the class goes through this one instance, created in the
        /// constructor.
        /// </summary>
        IStorageAPI apiStorage;
        /// <summary>
        /// Set by AllAlerts to the most recent service result and replaced on each call.
        /// </summary>
        IList<EcoAlertsDataModel> AlertslistData;
        public WidgetViewModel()
        {
            apiStorage = new StorageAPI();
        }
        private List<MenuLinkToWebApplicationModel> MenuLinks;
        /// <summary>
        /// The day the savings cache was filled. The savings cache check compares it with the
        /// current date, and a fetch on a later day starts a new cache from that day.
        /// </summary>
        private string Today = DateTime.Today.ToString("ddMMyyyy");
        /// <summary>
        /// Makes a single service call and uses the same list twice: once unchanged as the site
        /// alerts, and once grouped by site for the portfolio view.
        /// </summary>
        public async Task<EcoAlertsWidgetDataModel> ConvertIntoEcoAlertsModel(int portfolioId, string siteRefNo, int loginId)
        {
            var result = await AllAlerts(portfolioId, siteRefNo, loginId);
            return new EcoAlertsWidgetDataModel()
            {
                PortfolioAlertsList = BindPortfolioAlerts(result),
                SiteAlerts = result
            };

        }
        public async Task<IList<EcoAlertsDataModel>> AllAlerts(int portfolioId, string siteRefNo, int loginId)
        {
            AlertslistData = await apiStorage.EcoAlertsAPI.GetAlerts(portfolioId, siteRefNo, loginId);
            return AlertslistData;
        }
        /// <summary>
        /// Builds one row per distinct SiteRefNo. The row takes its site name from the first alert
        /// in that group and its count from the number of alerts in it. For example, three alerts
        /// for site A followed by one for site B give two rows, A with 3 and B with 1, in the order
        /// each site first appears.
        /// </summary>
        public IList<SitesWiseDataModel> BindPortfolioAlerts(IList<EcoAlertsDataModel> alertslistData)
        {
            return (from x in alertslistData
                    group x by x.SiteRefNo into y
                    select new SitesWiseDataModel
                    {
                        SiteRefNo = y.Key,
                        SiteName = (from p in y select p.SiteName).FirstOrDefault(),
                        AlertsCount = (from p in y select p.AlertID).Count()
                    }).ToList();
        }
        /// <summary>
        /// Passes the arguments unchanged to EcoAlertsTable.Run and returns its output array.
        /// IsPortfolio defaults to false when the caller leaves it out.
        /// </summary>
        public OutputInfo[] CreateEcoAlertsPdf(string fileName, List<EcoAlertsDataModel> listData, string PortfolioName, bool IsPortfolio = false)
        {
            return EcoAlertsTable.Run(fileName, listData, PortfolioName, IsPortfolio);
        }

        /// <summary>
        /// Gets the comment history for one alert and rewrites each timestamp in place before
        /// returning the same list.
        /// </summary>
        public async Task<List<CommentsHistoryModel>> GetCommentHistory(int alertId)
        {
            List<CommentsHistoryModel> CommentModel = await apiStorage.EcoAlertsAPI.GetCommentHistory(alertId);

            foreach (var x in CommentModel)
            {
                // Parses the service's timestamp text and writes it back in the current culture's
                // format, so the displayed form follows the device settings rather than the
                // service's format.
                x.CommentDateTime = Convert.ToDateTime(x.CommentDateTime).ToString(CultureInfo.CurrentCulture);
            }
            return CommentModel;
        }

        /// <summary>
        /// Encodes the comment before sending it with the acknowledgement flag and date. The
        /// returned int is whatever the service reports.
        /// </summary>
        public async Task<int> UpdateAlert(int alertId, bool IsAcknowledged, string Comment, int loginId, DateTime AcknowledgedDate)
        {
            Comment = CommonBL.CommonBL.Encode(Comment);

            // Replaces any spaces left after encoding with '+'. Done after Encode, so spaces the
            // encoder produces are replaced as well.
            Comment = Comment.Replace(' ', '+');

            return await apiStorage.EcoAlertsAPI.UpdateAlert(alertId, IsAcknowledged, Comment, loginId, AcknowledgedDate);
        }
        /// <summary>
        /// Passes a temporary threshold and its validity window straight to the service. No check
        /// is made here that ValidFromDate comes before ValidToDate.
        /// </summary>
        public async Task<int> UpdateTemporaryTheshold(int AlertId, DateTime ValidFromDate, DateTime ValidToDate, float NewThreshold, int loginId)
        {
            return await apiStorage.EcoAlertsAPI.UpdateTemporaryTheshold(AlertId, ValidFromDate, ValidToDate, NewThreshold, loginId);
        }
        public async Task<int> UpdateSuggestedTheshold(int AlertId, double NewThreshold, int loginId)
        {
            return await apiStorage.EcoAlertsAPI.UpdateSuggestedTheshold(AlertId, NewThreshold, loginId);
        }
        /// <summary>
        /// Returns the service result, or null when the service returns null. Only a result with a
        /// non-zero Id is rounded.
        /// </summary>
        public async Task<AlertThreshold> GetTemporaryThreshold(int alertId)
        {
            AlertThreshold result = await apiStorage.EcoAlertsAPI.GetTemporaryThreshold(alertId);
            if (result != null && result.Id != 0)
            {
                // Rounds to two decimals, treating a missing threshold as 0. For example, 12.3456
                // becomes 12.35, and a null Threshold becomes 0.
                result.Threshold = Math.Round(result.Threshold ?? 0, 2);
            }
            return result;

        }
        /// <summary>
        /// Derives both percentages from the counts on the returned summary and overwrites the
        /// summary's percentage fields.
        /// </summary>
        public async Task<RennerenSummaryModel> GetRennerenSummary(int portfolioId, string siteRefNo, int loginId)
        {
            var rennerenSummaryData = await apiStorage.EcoAlertsAPI.GetRennerenSummary(portfolioId, siteRefNo, loginId);
            // Divides as doubles, multiplies by 100, then rounds half to even. For example, 3
            // acknowledged out of 8 gives 37.5, which rounds to 38. If TotalAlerts is zero, the
            // double division gives NaN or infinity instead of throwing.
            rennerenSummaryData.AcknowledgeAlertsPercentage = (Math.Round((Convert.ToDouble(rennerenSummaryData.TotalAcknowledgeAlerts) / (Convert.ToDouble(rennerenSummaryData.TotalAlerts))) * 100));
            // Calculated independently of the acknowledged share. With 5 of 8 unacknowledged, 62.5
            // rounds to 62, so the two rounded values still add to 100 in this case.
            rennerenSummaryData.NonAcknowledgeAlertsPercentage = (Math.Round((Convert.ToDouble(rennerenSummaryData.TotalNonAcknowledgeAlerts) / (Convert.ToDouble(rennerenSummaryData.TotalAlerts))) * 100));
            return rennerenSummaryData;
        }
        /// <summary>
        /// The eco savings cache. It holds rows of every period type fetched since the day stored
        /// in Today, and each row carries its period type in DataTypeID.
        /// </summary>
        private List<EcoSavingsModel> ecoSavingsModel { get; set; }
        /// <summary>
        /// Get Eco Savings data from webservice
        /// </summary>
        /// <param name="portfolioId"></param>
        /// <param name="siteRefNo"></param>
        /// <param name="loginId"></param>
        /// <param name="periodType"></param>
        /// <returns></returns>
        public async Task<List<EcoSavingsModel>> GetEcoSavings(int portfolioId, string siteRefNo, int loginId, int periodType)
        {
            // Any exception from the cache check, the service call or the conversions is
            // swallowed, and the caller gets an empty list.
            try
            {
                // Serves from the cache only when it already holds a row for this period type and
                // was filled today. Rows are picked by DataTypeID and day alone; portfolioId,
                // siteRefNo and loginId play no part in the lookup.
                if (ecoSavingsModel != null && ecoSavingsModel.Where(p => p.DataTypeID == periodType).Select(p => p.DataTypeID).FirstOrDefault() == periodType && Today == System.DateTime.Today.ToString("ddMMyyyy"))
                {
                    return ecoSavingsModel.Where(p => p.DataTypeID == periodType).ToList();
                }
                else
                {
                    // On the first call, or the first call on a new day, the cache is replaced and
                    // re-stamped. Otherwise new rows are added after the rows already there for
                    // other period types.
                    if (ecoSavingsModel == null || Today != System.DateTime.Today.ToString("ddMMyyyy"))
                    {
                        ecoSavingsModel = new List<EcoSavingsModel>();
                        Today = System.DateTime.Today.ToString("ddMMyyyy");
                    }
                    // For example, a period type 1 request on a given day fetches and caches type
                    // 1 rows. A later type 2 request the same day fetches again and adds type 2
                    // rows. Repeating the type 1 request then returns the cached rows without a
                    // service call.
                    var listOfEcoSavings = await apiStorage.EcoSavingsAPI.GetEcoSavings(portfolioId, siteRefNo, loginId, periodType);
                    if (listOfEcoSavings != null)
                    {
                        foreach (EcoSavingsModel MyEcoSavings in listOfEcoSavings)
                        {
                            // Copies each row while normalising it: consumption is rounded to two
                            // decimals, numeric fields are converted, and the detail description
                            // is wrapped into a full HTML page.
                            ecoSavingsModel.Add(item: new EcoSavingsModel
                            {
                                ConsumptionUnit = MyEcoSavings.ConsumptionUnit,
                                CurrentPeriodConsumptionValue = Math.Round(Convert.ToDouble(MyEcoSavings.CurrentPeriodConsumptionValue), 2),
                                EquivalentNumberOfObjects = Convert.ToDouble(MyEcoSavings.EquivalentNumberOfObjects),
                                ObjectDescription = MyEcoSavings.ObjectDescription,
                                ObjectName = MyEcoSavings.ObjectName,
                                ParameterName = MyEcoSavings.ParameterName,
                                DataTypeID = Convert.ToInt32(MyEcoSavings.DataTypeID),
                                SavingsValue = Convert.ToDouble(MyEcoSavings.SavingsValue),
                                ObjectDetailDescription = CreateHtmlEcoSavings(MyEcoSavings.ObjectDetailDescription)
                            });
                        }
                        // Filters by the requested period type, so rows the service returns with a
                        // different DataTypeID are cached but not returned by this call.
                        return ecoSavingsModel.Where(p => p.DataTypeID == periodType).ToList();
                    }
                    else
                    {
                        // A null service result leaves the cache as it was and returns an empty
                        // list.
                        return new List<EcoSavingsModel>();
                    }
                }
            }
            catch (Exception)
            {

                return new List<EcoSavingsModel>();
            }
        }
        /// <summary>
        /// Create eco savings into html body
        /// </summary>
        /// <param name="htmltext"></param>
        /// <returns></returns>
        private String CreateHtmlEcoSavings(String htmltext)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(value: "<!DOCTYPE html>");
            sb.AppendLine(value: "<html>");
            sb.AppendLine(value: "<head>");
            sb.AppendLine(value: "<meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">");
            sb.AppendLine(value: "</head>");
            sb.AppendLine(value: "<body>");
            sb.AppendLine(value: htmltext);
            sb.AppendLine(value: "</body>");
            sb.AppendLine(value: "</html>");
            return sb.ToString();
        }
        /// <summary>
        /// Create EcoSavings pdf
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="listData"></param>
        /// <param name="PortfolioName"></param>
        /// <param name="SiteName"></param>
        /// <returns></returns>
        public OutputInfo[] CreateEcoSavingsPdf(string fileName, List<EcoSavingsModel> listData, string PortfolioName, string SiteName)
        {
            // Passes the arguments unchanged to EcoSavingsTable.Run and returns its output array.
            return EcoSavingsTable.Run(fileName, listData, PortfolioName, SiteName);
        }
        /// <summary>
        /// filter ecosaving data by parameter name
        /// </summary>
        /// <param name="ecoSavingsModel"></param>
        /// <param name="ParameterName"></param>
        /// <returns></returns>
        public List<EcoSavingsModel> FilterBindResultGrid(List<EcoSavingsModel> ecoSavingsModel, string ParameterName)
        {
            // Compares ParameterName without regard to case by upper-casing both sides, so "Water"
            // matches "WATER". A null list is returned as null.
            if (ecoSavingsModel != null)
            {
                ecoSavingsModel = ecoSavingsModel.Where(p => p.ParameterName.ToUpper() == ParameterName.ToUpper()).ToList();
            }
            else
            {
                ecoSavingsModel = null;
            }
            return ecoSavingsModel;
        }
        /// <summary>
        /// GetSettingsGroup
        /// </summary>
        /// <param name="portfolioID"></param>
        /// <param name="siteRefNo"></param>
        /// <param name="loginId"></param>
        /// <returns></returns>
        public async Task<List<SettingsModel>> GetSettings(int portfolioID, string siteRefNo, int loginId)
        {
            // Builds one settings group per DataType from the settings service, then adds a final
            // group made from the KPI service. The KPI group is always last.
            List<SettingsModel> settingsData = new List<SettingsModel>();
            var webServiceData = await apiStorage.SettingsAPI.GetSettings(portfolioID, siteRefNo, loginId);
            // Groups the settings rows by DataType. Each group then becomes one SettingsModel, and
            // inside it the rows are grouped again by TimeScheduleName.
            var dataFiltered = from data in webServiceData
                               group data by data.DataType into g
                               select new
                               {
                                   GroupName = g.Key,
                                   List = g.ToList()
                               };
            foreach (var item in dataFiltered)
            {
                // A TIMESCHEDULE group, matched in any letter case, gets a fixed title and a link
                // for each schedule. Any other group is titled as a zone of opportunity and given
                // schedules of type ZOOTS with empty links.
                settingsData.Add(item: new SettingsModel()
                {
                    GroupName = item.GroupName.ToUpper() == "TIMESCHEDULE" ? "Alert Time Schedule" : String.Format("Zone of Opportunity to Save ({0})", item.GroupName),
                    KPICreateLink = "NA",
                    ScheduleList = item.List.GroupBy(data => data.TimeScheduleName).Select(g => new SchedulesModel
                    {
                        Name = g.Key,
                        Type = item.GroupName.ToUpper() == "TIMESCHEDULE" ? "TimeSchedule" : "ZOOTS",
                        Link = item.GroupName.ToUpper() == "TIMESCHEDULE" ? String.Format("{0}?LoginId={1}&pageItem={2}&siteRefNo={3}&portfolioId={4}&uniqueIdentifier={5}&URL={6}", g.ToList().FirstOrDefault().EdgeBasicLink,
                        CommonBL.CommonBL.Encode(loginId.ToString()), CommonBL.CommonBL.Encode(item.GroupName), CommonBL.CommonBL.Encode(siteRefNo), CommonBL.CommonBL.Encode(portfolioID.ToString()), CommonBL.CommonBL.Encode(Guid.NewGuid().ToString()), CommonBL.CommonBL.Encode(g.ToList().FirstOrDefault().EdgeParameterLink)) : String.Empty,
                        Values = g.ToList()
                    }).ToList()
                });

            }
            // The KPI rows need at least one row and a row with DataFieldId 0. That row supplies
            // the create link, and the code dereferences both the first row and it without a null
            // check.
            var kpiValueData = await apiStorage.SettingsAPI.GetKPISettings(portfolioID, siteRefNo, loginId);
            var kpiCreateRow = kpiValueData.Where(p => p.DataFieldId == 0).FirstOrDefault();
            // The group title comes from the first KPI row's DataType: KPIDATAFIELDS, in any case,
            // is shown as "KPI Data Fields", and any other value is shown as it stands.
            settingsData.Add(item: new SettingsModel()
            {
                GroupName = kpiValueData.FirstOrDefault().DataType.ToUpper() == "KPIDATAFIELDS" ? "KPI Data Fields" : kpiValueData.FirstOrDefault().DataType,
                KPICreateLink = String.Format("{0}?LoginId={1}&pageItem={2}&siteRefNo={3}&portfolioId={4}&uniqueIdentifier={5}&URL={6}", kpiCreateRow.EdgeBasicLink, CommonBL.CommonBL.Encode(loginId.ToString()), CommonBL.CommonBL.Encode(kpiCreateRow.DataType), CommonBL.CommonBL.Encode(siteRefNo), CommonBL.CommonBL.Encode(portfolioID.ToString()), CommonBL.CommonBL.Encode(Guid.NewGuid().ToString()), CommonBL.CommonBL.Encode(kpiCreateRow.EdgeParameterLink)),
                ScheduleList = kpiValueData.Where(p => p.DataFieldId != 0).Select(data => new SchedulesModel
                {
                    Name = data.DataFieldName,
                    Link = String.Format("{0}?LoginId={1}&pageItem={2}&siteRefNo={3}&portfolioId={4}&uniqueIdentifier={5}&URL={6}", data.EdgeBasicLink,
                        CommonBL.CommonBL.Encode(loginId.ToString()), CommonBL.CommonBL.Encode(kpiValueData.FirstOrDefault().DataType), CommonBL.CommonBL.Encode(siteRefNo), CommonBL.CommonBL.Encode(portfolioID.ToString()), CommonBL.CommonBL.Encode(Guid.NewGuid().ToString()), CommonBL.CommonBL.Encode(data.EdgeParameterLink)),
                    Type = "KPI"
                }).ToList()
            });

            return settingsData;
        }

        /// <summary>
        /// Builds the consumption graph URL for one alert. It first picks a graph type and start
        /// date from the alarm setup, then converts the alert's device string into device, utility,
        /// unit, station and parameter lists, and finally encodes everything into the
        /// ConsumptionGraph menu link. It returns an empty string when no menu links are available.
        /// </summary>
        public async Task<string> GetAlertURLForGraph(int AlertID, int SetupId, int LoginID, string PortfolioID, string IsMobileApp = "")
        {
            string loginID = CommonBL.CommonBL.Encode(LoginID.ToString());
            string portfolioID = CommonBL.CommonBL.Encode(PortfolioID);
            string isDemo = CommonBL.CommonBL.Encode(0.ToString());
            var alert = await apiStorage.EcoAlertsAPI.GetAlert_Ver1(AlertID);
            string siteRefNo = CommonBL.CommonBL.Encode(alert.SiteRefNo);

            List<string> deviceList = new List<string>();
            List<string> unitList = new List<string>();
            List<string> utilityList = new List<string>();
            string stationsNo = "";
            List<string> stationList = new List<string>();
            string graphTypeDynamic = alert.GraphTypeName;
            List<string> parameterList = new List<string>();
            List<string> dateList = new List<string>();
            string parameters = string.Empty;
            // Formats the alert date to the minute and parses it back, which drops seconds and
            // fractions of a second from the value every later date is derived from.
            DateTime defaultalertDate = Convert.ToDateTime(alert.AlertDate.ToString("yyyy-MM-dd HH:mm"));
            DateTime newAlertDateForGraph = defaultalertDate;
            string uId = "";
            // Menu links are fetched only once per instance, using the site of the first alert
            // that asks for them, and then reused for every later alert.
            if (MenuLinks == null)
            {
                HomeViewModel homeViewModel = new HomeViewModel();
                MenuLinks = await homeViewModel.GetWebMenuLinks(Convert.ToInt32(PortfolioID), alert.SiteRefNo, Convert.ToInt32(LoginID));
            }
            // Only alerts with SourceID 1 look up the alarm setup. For all other alerts the graph
            // type stays as stored on the alert, and the start date stays the alert date.
            if (alert.SourceID == 1)
            {
                var alarmSetupData = await apiStorage.EcoAlertsAPI.AlarmGetSetupEx(SetupId, LoginID);
                if (alarmSetupData != null)
                {
                    int UtilityTypeId = alarmSetupData.UtilityTypeID;
                    // The utility id is recorded here, before any later reassignment of
                    // UtilityTypeId. The date format chosen near the end of the method depends on
                    // this value.
                    uId = UtilityTypeId.ToString();
                    double daysCount = alarmSetupData.DateNumber;
                    // An empty stored graph type means the type and start date are derived from
                    // the setup's DateTypeID, TimeTypeID and DateNumber. A stored type keeps its
                    // value, apart from the utility 27 rule below.
                    if (graphTypeDynamic == "")
                    {
                        if (alarmSetupData.ActionTypeID != 1)
                        {
                            if (alarmSetupData.DateTypeID == 1) //Below or exceeding daily threshold
                            {
                                if (alarmSetupData.UtilityTypeID != 27)
                                {
                                    // For a daily threshold, up to 24 hours shows a day graph.
                                    // Beyond that, a week graph starts DateNumber hours earlier;
                                    // for example, 48 goes back two days. Utility 27 always gets a
                                    // week graph starting six days before the alert.
                                    if (alarmSetupData.DateNumber <= 24)
                                    {
                                        graphTypeDynamic = "D";
                                    }
                                    else
                                    {
                                        graphTypeDynamic = "W";
                                        newAlertDateForGraph = defaultalertDate.AddHours(-daysCount);
                                    }
                                }
                                else
                                {
                                    graphTypeDynamic = "W";
                                    newAlertDateForGraph = defaultalertDate.AddDays(-6);
                                }
                            }
                            else if (alarmSetupData.DateTypeID == 2) // Below or exceeding daily average
                            {
                                if (alarmSetupData.TimeTypeID == 1)
                                {
                                    if (alarmSetupData.UtilityTypeID != 27)
                                    {
                                        if (alarmSetupData.DateNumber <= 1)
                                        {
                                            graphTypeDynamic = "D";
                                        }
                                        else if (alarmSetupData.DateNumber > 1 && alarmSetupData.DateNumber <= 7)
                                        {
                                            graphTypeDynamic = "W";
                                            daysCount = daysCount - 1;
                                            newAlertDateForGraph = defaultalertDate.AddDays(-daysCount);
                                        }
                                        else if (alarmSetupData.DateNumber > 7 && alarmSetupData.DateNumber <= 31)
                                        {
                                            graphTypeDynamic = "M";
                                            newAlertDateForGraph = defaultalertDate.AddDays(-daysCount);

                                        }
                                    }
                                    else
                                    {
                                        graphTypeDynamic = "W";
                                        newAlertDateForGraph = defaultalertDate.AddDays(-6);
                                    }
                                }
                                else
                                {
                                    graphTypeDynamic = "D";
                                    newAlertDateForGraph = defaultalertDate;
                                }

                            }
                            else if (alarmSetupData.DateTypeID == 3) // Below or exceeding weekly average"
                            {
                                if (alarmSetupData.TimeTypeID == 1)
                                {
                                    // For a weekly average, DateNumber counts weeks. Values 2 to 4
                                    // give a month graph starting that many weeks back. Larger
                                    // values give a year graph starting on the first day of the
                                    // month that far back; for example, 6 weeks before an alert on
                                    // the 20th starts on the 1st of the month containing that day.
                                    if (alarmSetupData.DateNumber <= 1)
                                    {
                                        graphTypeDynamic = "W";
                                    }
                                    else if (alarmSetupData.DateNumber > 1 && alarmSetupData.DateNumber <= 4)
                                    {
                                        graphTypeDynamic = "M";
                                        newAlertDateForGraph = defaultalertDate.AddDays(-daysCount * 7);
                                    }
                                    else
                                    {
                                        graphTypeDynamic = "Y";
                                        newAlertDateForGraph = Convert.ToDateTime(defaultalertDate.AddDays(-daysCount * 7).Year + "-" + defaultalertDate.AddDays(-daysCount * 7).Month + "-" + "01");
                                    }
                                }
                                else
                                {
                                    graphTypeDynamic = "W";
                                    // DayOfWeek plus 1 numbers Sunday as 1 through Saturday as 7,
                                    // and DateNumber is compared as a day in that numbering. For a
                                    // Thursday alert (5) and DateNumber 3, the result is -2, so
                                    // the graph starts on Tuesday. For a Monday alert (2) and
                                    // DateNumber 6, the result is 4, so the start is 4 minus 7,
                                    // that is 3 days back, the previous Friday. DateNumber must be
                                    // whole here, because int.Parse rejects a fraction.
                                    int day = (int)defaultalertDate.DayOfWeek + 1;
                                    int daysCountData = int.Parse(daysCount.ToString()) - day;
                                    if (daysCountData == 0)
                                    {
                                        graphTypeDynamic = "D";
                                    }
                                    else if (daysCountData > 0)
                                    {
                                        newAlertDateForGraph = defaultalertDate.AddDays(daysCountData).AddDays(-7);
                                    }
                                    else
                                    {
                                        newAlertDateForGraph = defaultalertDate.AddDays(daysCountData);
                                    }
                                }
                            }
                            else if (alarmSetupData.DateTypeID == 4) // Below or exceeding monthly average
                            {
                                if (alarmSetupData.TimeTypeID == 1)
                                {
                                    // For a monthly average over one month, the start is the day
                                    // after the alert date one month earlier, at midnight; for
                                    // example, an alert on the 20th starts on the 21st of the
                                    // previous month. Longer periods give a year graph starting
                                    // DateNumber months back.
                                    if (alarmSetupData.DateNumber <= 1)
                                    {
                                        graphTypeDynamic = "M";
                                        newAlertDateForGraph = Convert.ToDateTime(defaultalertDate.AddDays(1).AddMonths(-1).ToString("yyyy-MM-dd"));
                                    }
                                    else
                                    {
                                        graphTypeDynamic = "Y";
                                        newAlertDateForGraph = defaultalertDate.AddMonths(Convert.ToInt32(-daysCount));
                                    }
                                }
                                else
                                {
                                    graphTypeDynamic = "M";
                                    // Here DateNumber is a day of the month. If it matches the
                                    // alert's day, a day graph is used. Otherwise the code goes
                                    // back DateNumber days, keeps that year and month, and sets
                                    // the day to DateNumber, zero-padded.
                                    if (daysCount == defaultalertDate.Day)
                                    {
                                        graphTypeDynamic = "D";
                                    }
                                    else
                                    {
                                        // UtilityTypeId only serves as a temporary holder for the
                                        // day number. For example, an alert on the 20th with
                                        // DateNumber 5 goes back to the 15th and then sets the day
                                        // to 05, giving the 5th of that month.
                                        UtilityTypeId = (int.Parse(daysCount.ToString()));
                                        string tempdate = (UtilityTypeId.ToString().Length == 1) ? ("0" + int.Parse(daysCount.ToString())) : (UtilityTypeId.ToString());
                                        newAlertDateForGraph = defaultalertDate.AddDays(Convert.ToInt32(-daysCount));
                                        string[] strAddedDAte = newAlertDateForGraph.ToString("yyyy-MM-dd").Split('-');
                                        string strdates = strAddedDAte[0] + "-" + strAddedDAte[1] + "-" + tempdate;
                                        newAlertDateForGraph = Convert.ToDateTime(strdates);
                                    }
                                }
                            }
                            else if (alarmSetupData.DateTypeID == 5)  // Below or exceeding quarterly average
                            {
                                graphTypeDynamic = "Y";
                                if (alarmSetupData.TimeTypeID == 1)
                                {
                                    // With TimeTypeID 1, DateNumber counts quarters, so 2 starts
                                    // the year graph six months before the alert. Otherwise the
                                    // start goes back DateNumber days and is then moved to the
                                    // first of that month.
                                    newAlertDateForGraph = defaultalertDate.AddMonths(Convert.ToInt32(-daysCount) * 3);
                                }
                                else
                                {
                                    newAlertDateForGraph = defaultalertDate.AddDays(-daysCount);
                                    var month = newAlertDateForGraph.Month;
                                    var year = newAlertDateForGraph.Year;
                                    newAlertDateForGraph = Convert.ToDateTime(year + "-" + month + "-01");
                                }
                            }
                            else if (alarmSetupData.DateTypeID == 6) // Below or exceeding annual average
                            {
                                graphTypeDynamic = "Y";
                                // An annual average always gets a year graph. Only TimeTypeID 2
                                // moves the start, going back DateNumber days and then to the
                                // first of that month; any other TimeTypeID keeps the alert date.
                                if (alarmSetupData.TimeTypeID == 2)
                                {
                                    newAlertDateForGraph = defaultalertDate.AddDays(-daysCount);
                                    var month = newAlertDateForGraph.Month;
                                    var year = newAlertDateForGraph.Year;
                                    newAlertDateForGraph = Convert.ToDateTime(year + "-" + month + "-01");
                                }
                            }
                        }
                        else
                        {
                            // An ActionTypeID of 1 always shows a day graph, whatever the date
                            // settings are.
                            graphTypeDynamic = "D";
                        }
                    }
                    else
                    {
                        // Utility 27 forces a week graph even over a stored type. Any week graph,
                        // stored or forced, starts six days before the alert so that seven days
                        // are shown including the alert day.
                        if (alarmSetupData.UtilityTypeID == 27)
                        {
                            graphTypeDynamic = "W";
                        }
                        if (graphTypeDynamic == "W")
                        {
                            newAlertDateForGraph = defaultalertDate.AddDays(-6);
                        }
                    }
                }
            }
            // The device string holds entries separated by ';', each made of comma-separated
            // fields: utility, device, then units or parameters. Every entry needs at least two
            // fields, because index 1 is read without a check.
            if (!string.IsNullOrEmpty(alert.ConsumptionGraphDeviceParameters))
            {
                if (alert.ConsumptionGraphDeviceParameters.IndexOf(";") != -1)
                {
                    String[] multipleDevice = alert.ConsumptionGraphDeviceParameters.Split(';');
                    for (int i = 0; i < multipleDevice.Length; i++)
                    {
                        String[] singleDevice = multipleDevice[i].Split(',');
                        if (!utilityList.Contains(singleDevice[0]))
                        {
                            utilityList.Add(singleDevice[0]);
                        }
                        // Utility 24 entries add the utility and device joined together as a
                        // station, and their remaining fields go to the parameter list, not the
                        // unit list.
                        if (singleDevice[0] == "24")
                        {
                            stationList.Add(singleDevice[0] + singleDevice[1]);
                            for (int j = 2; j < singleDevice.Length; j++)
                            {
                                parameterList.Add(singleDevice[j]);
                            }
                        }
                        else
                        {
                            if (!deviceList.Contains(singleDevice[0] + singleDevice[1]))
                            {
                                deviceList.Add(singleDevice[0] + singleDevice[1]);
                            }
                            // A utility 26 device contributes the single unit "D-Status" instead
                            // of its own fields. Units are added only once across all devices.
                            if (singleDevice[0] == "26")
                            {
                                if (!unitList.Contains("D-Status"))
                                {
                                    unitList.Add("D-Status");
                                }
                            }
                            else
                            {
                                for (int j = 2; j < singleDevice.Length; j++)
                                {
                                    if (!unitList.Contains(singleDevice[j]))
                                    {
                                        unitList.Add(singleDevice[j]);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A string without ';' is read as one entry without the utility 24 or 26
                    // handling, and its utility is added with a trailing comma.
                    String[] singleDevice = alert.ConsumptionGraphDeviceParameters.Split(',');
                    if (!utilityList.Contains(singleDevice[0]))
                    {
                        utilityList.Add(singleDevice[0] + ",");
                    }
                    if (!deviceList.Contains(singleDevice[0] + singleDevice[1]))
                    {
                        deviceList.Add(singleDevice[0] + singleDevice[1]);
                    }
                    for (int j = 2; j < singleDevice.Length; j++)
                    {
                        if (!unitList.Contains(singleDevice[j]))
                        {
                            unitList.Add(singleDevice[j]);
                        }
                    }
                }
                // Parameters are encoded only when a device string exists. Otherwise they stay an
                // empty, unencoded string.
                parameters = CommonBL.CommonBL.Encode(string.Join(",", parameterList));
            }
            stationsNo = CommonBL.CommonBL.Encode(string.Join(",", stationList));
            string devices = CommonBL.CommonBL.Encode(string.Join(",", deviceList));
            string utilitys = CommonBL.CommonBL.Encode(string.Join(",", utilityList));
            string units = CommonBL.CommonBL.Encode(string.Join(",", unitList));
            // Alerts with SourceID 3 move the cursor date one day later. The graph start date was
            // already computed and does not move.
            if (alert.SourceID == 3)
            {
                defaultalertDate = defaultalertDate.AddDays(1);
            }
            // Utility 27 uses the date with a fixed 12:00:00 PM cursor time, while other utilities
            // keep the real time. For example, 14:30 is written as "02:30:00 PM". Month and year
            // graphs always use the real time.
            string date = (uId == "27") ? (defaultalertDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + " 12:00:00 PM") : defaultalertDate.ToString("dd/MM/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture);
            if (graphTypeDynamic == "M" || graphTypeDynamic == "Y")
            {
                date = defaultalertDate.ToString("dd/MM/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture);
            }
            date = CommonBL.CommonBL.Encode(date);
            // Defaults to a day graph when neither the alert nor the setup rules produced a type,
            // for example a daily average over more than 31 days.
            if (String.IsNullOrEmpty(graphTypeDynamic))
            {
                graphTypeDynamic = "D";
            }
            dateList.Add(newAlertDateForGraph.ToString("yyyy-MM-dd"));
            string dates = CommonBL.CommonBL.Encode(string.Join(",", dateList));
            string graphType = CommonBL.CommonBL.Encode(graphTypeDynamic);
            string URL = string.Empty;
            // MenuLinks must contain a ConsumptionGraph entry, because its link is dereferenced
            // directly. That link is used as the prefix for the query string.
            if (MenuLinks != null)
            {
                URL = string.Format("{0}SiteRefNo={1}&LoginID={2}&PortFolioID={3}&IsDemo={4}&Devices={5}&Dates={6}&UtilityID={7}&UnitText={8}&StationNo={9}&BOMParameters={10}&graphType={11}&cursorPosition={12}&setupID={13}&IsMobileApp={14}", MenuLinks.Where(p => p.MenuName == "ConsumptionGraph").FirstOrDefault().MenuLink, siteRefNo, loginID, portfolioID, isDemo, devices, dates, utilitys, units, stationsNo, parameters, graphType, date, CommonBL.CommonBL.Encode(SetupId.ToString()), CommonBL.CommonBL.Encode(IsMobileApp));
            }
            return URL;
        }

    }
}
