// Stands in for the app's web API server: the route table, sign-in, account and home (portfolio/site) calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace EdgeApi
{
    public partial class Api
    {
        private Dictionary<string, Func<Q, object>> Routes()
        {
            return new Dictionary<string, Func<Q, object>>(StringComparer.OrdinalIgnoreCase)
            {
                ["LoginApi"] = Login,
                ["LoginChangeApi"] = ChangePassword,
                ["LoginIdApi"] = q => (int?)UserByName(q.S("loginname"))?["LoginId"] ?? 0,
                ["PortfolioSiteApi"] = PortfolioList,
                ["PortfolioSiteApi_M_1_0"] = SiteList,
                ["SiteInfoApi"] = MenuLinks,
                ["PortfolioPerformanceGraphApi_M_2_0"] = q => PortfolioGraph(q, 12),
                ["PortfolioPerformanceGraphApi_M_1_0"] = q => PortfolioGraph(q, 1),
                ["PortfolioGraphApi"] = q => q.Has("IsAllUtility") || !q.Has("CategoryID") ? CategoryRows(Sites(UserById(q.I("LoginID")), q.I("portfolioId"), "")) : UnitRows(q.I("CategoryID"), Sites(null, q.I("portfolioId"), "")),
                ["PortfolioSemiCircleApi"] = PortfolioSemiCircle,
                ["PortfolioRatingApi"] = Rating,
                ["SitePerformanceMainGraphData_M_1_0"] = SiteGraph,
                ["SitePerformanceGraphApi"] = q => q.Has("startDate") ? UtilityBreakdown(q) : q.Has("IsAllUtility") || q.Has("LicenseID") ? CategoryRows(Sites(null, 0, q.S("siterefno"))) : UnitRows(q.I("CategoryID"), Sites(null, 0, q.S("siterefno"))),
                ["SitePerformanceSemiCircleApi"] = q => SiteSemiCircle(q, 12),
                ["SitePerformanceRennerenSemiCircleData"] = q => SiteSemiCircle(q, 1),
                ["SiteDataApi_M_1_0"] = SiteData,
                ["SiteGenerationApi_M_1_0"] = SiteGeneration,
                ["EcoTrackApi_M_1_0"] = EcoTrack,
                ["EcoEyeApi_M_1_0"] = EcoEye,
                ["StarTrackApi_M_1_0"] = StarTrack,
                ["CaseStudyApi"] = CaseStudies,
                ["DonutChartsForPortfolioApi"] = q => Rows("donuts").Where(d => (int)d["portfolio"] == q.I("portfolioId")).Select(d => Out(d, "portfolio", "c", "u", "sites", "DataComparisonType")).ToList(),
                ["DonutChartApi"] = Donut,
                ["DonutChartSitesApi"] = q => Rows("donuts").Where(d => (int)d["DonutChartSetupID"] == q.I("donutChartSetupId")).SelectMany(d => d["sites"].Select(s => new { ID = d["DonutChartSetupID"], SiteRefNo = s })).ToList(),
                ["WeatherStationSitesApi"] = q => Sites(UserById(q.I("loginId")), q.I("portfolioId"), "").Where(s => (string)s["WeatherStationID"] == q.S("stationNumber").Trim()).Select(s => s["SiteRefNo"]).ToList(),
                ["WeatherWidgetApi"] = Weather,
                ["MarsSummaryWidgetApi"] = MarsSummary,
                ["MarssummaryInfoApi"] = MarsOpenItems,
                ["EcoSavings"] = EcoSavings,
                ["WidgetSetupApi"] = WidgetSetup,
                ["WidgetInstanceApi"] = q => Rows("instances").Where(i => (string)i["site"] == q.S("siteRefNo").Trim()).Select(i => new { WidgetId = i["WidgetId"], WidgetName = i["WidgetName"], WidgetInstanceId = i["WidgetInstanceId"], WidgetTitle = i["WidgetTitle"] }).ToList(),
                ["WidgetOrderApi"] = SaveWidgetOrder,
                ["SettingsApi"] = Schedules,
                ["KPISettingsApi"] = Kpis,
                ["EcoAlertsApi"] = EcoAlerts,
                ["EcoCommentsHistory"] = CommentHistory,
                ["RennerenSummary"] = RennerenSummary,
                ["AlarmGetSetupEx"] = q => Rows("alarmSetups").FirstOrDefault(s => (int)s["SetupID"] == q.I("SetupID")) ?? new JObject(),
                ["Alert_Ver1"] = AlertForGraph,
            };
        }

        /// <summary>POST: sign-in (loginname, loginpassword in the body) or device details; GET: reset mail (loginname, fullname, emailaddress) or the forgot-password look-up.</summary>
        private object Login(Q q)
        {
            if (q.Body != null && !q.Has("loginpassword"))
            {
                var devices = (JArray)(data["devices"] ??= new JArray());
                devices.Add(q.Body);
                return devices.Count;
            }
            var u = UserByName(q.S("loginname"));
            if (q.Has("loginpassword"))
            {
                if (u == null || (string)u["Password"] != q.S("loginpassword"))
                {
                    return T("BadLogin");
                }
                int days = (int)u["ExpiresInDays"];
                bool active = (bool)u["IsActive"], change = (bool)u["MustChange"];
                string reply = !active ? T("Locked") : change ? T("BMCRD009") : days < 0 ? T("PEXP")
                    : days <= 15 ? F(T("P15"), days) : days <= 30 ? F(T("P30"), days) : T("BMCRD008");
                if (active && !change && days >= 0)
                {
                    u["LastLoginDate"] = Now.ToString("dd/MM/yyyy hh:mm tt", Inv);
                }
                return reply;
            }
            if (q.Has("emailaddress"))
            {
                if (u == null)
                {
                    return T("UnknownUser");
                }
                if (!string.Equals(((string)u["EmailAddress"]).Trim(), q.S("emailaddress").Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return T("ForgotPasswordErrorMailId");
                }
                u["ResetLinkSent"] = Now;
                return T("ResetPasswordLinkSend");
            }
            if (u == null)
            {
                return new { LoginName = q.S("loginname"), EmailAddress = "NA", FirstName = "", LastName = "", LastLoginDate = "", IsExpired = "", IsActive = false };
            }
            return new
            {
                LoginName = u["LoginName"], EmailAddress = u["EmailAddress"], FirstName = u["FirstName"], LastName = u["LastName"], LastLoginDate = u["LastLoginDate"],
                IsExpired = (bool)u["MustChange"] || (int)u["ExpiresInDays"] < 0 ? "Y" : "N", IsActive = u["IsActive"]
            };
        }

        /// <summary>Sets a new password: "0" done, "-2" when it equals the old one, "-1" for an unknown user.</summary>
        private object ChangePassword(Q q)
        {
            var u = UserByName(q.S("loginname"));
            string pwd = q.S("newpassword");
            if (u == null)
            {
                return "-1";
            }
            if ((string)u["Password"] == pwd)
            {
                return "-2";
            }
            u["Password"] = pwd;
            u["MustChange"] = false;
            u["ExpiresInDays"] = data["settings"]["passwordLifeDays"];
            return "0";
        }

        private object PortfolioList(Q q)
        {
            var u = UserByName(q.S("loginname"));
            var list = u == null ? new List<object>() : Rows("portfolios").Where(p => Sites(u, (int)p["PortFolioId"], "").Count > 0)
                .Select(p => (object)new { PortFolioId = p["PortFolioId"].ToString(), PortFolioName = p["PortFolioName"] }).ToList();
            return new
            {
                PortfolioList = list,
                HeaderDetails = new { FirstLastName = u == null ? "" : $"{u["FirstName"]} {u["LastName"]}", LastLoginDate = (string)u?["LastLoginDate"] ?? "" }
            };
        }

        private object SiteList(Q q)
        {
            var u = UserByName(q.S("loginname"));
            var sites = u == null ? new List<JObject>() : Sites(u, q.I("portfolioid"), "");
            return new
            {
                SitesList = sites.Select(s => new { SiteRefNo = s["SiteRefNo"], SiteName = s["SiteName"], sitedisplayname = s["sitedisplayname"], IsRenneren = s["IsRenneren"] }),
                IsAllRennerenSite = sites.Count > 0 && sites.All(s => (bool)s["IsRenneren"])
            };
        }

        private object MenuLinks(Q q)
        {
            var u = UserById(q.I("loginId"));
            if (Sites(u, 0, q.S("siteRefNo")).Count == 0 || string.IsNullOrWhiteSpace(q.S("siteRefNo")))
            {
                return new JArray();
            }
            return Rows("menuLinks").Select(m => new { MenuLink = m["MenuLink"], MenuName = m["MenuName"], SiteRefNo = q.S("siteRefNo").Trim() }).ToList();
        }

        private object WidgetSetup(Q q)
        {
            string key = LayoutKey(q);
            int[] order = savedOrders.TryGetValue(q.I("loginId") + "|" + key, out var saved) ? saved
                : Rows("layouts").FirstOrDefault(l => (string)l["key"] == key)?["order"].Select(i => (int)i).ToArray() ?? new int[0];
            return order.Select((id, i) => new { id, slot = i + 1 }).Where(x => x.id != 0)
                .Select(x => new { widgetID = x.id, widgetName = (string)Rows("widgets").FirstOrDefault(w => (int)w["widgetID"] == x.id)?["widgetName"] ?? "", orderID = x.slot }).ToList();
        }

        private object SaveWidgetOrder(Q q)
        {
            savedOrders[q.I("loginId") + "|" + LayoutKey(q)] = q.S("widgetIdList").Split(',').Select(s => int.TryParse(s.Trim(), out int i) ? i : 0).ToArray();
            return 1;
        }

        private static string LayoutKey(Q q) => string.IsNullOrWhiteSpace(q.S("siteRefNo")) ? "P" + q.I("portfolioId") : q.S("siteRefNo").Trim();

        private object Schedules(Q q)
        {
            var links = data["settingsLinks"];
            return Rows("schedules").Where(s => (string)s["site"] == "" || (string)s["site"] == q.S("siteRefNo").Trim()).Select(s => new
            {
                StartDay = s["StartDay"], EndDay = s["EndDay"], StartTime = s["StartTime"], EndTime = s["EndTime"], TimeScheduleName = s["TimeScheduleName"], DataType = s["DataType"],
                EdgeParameterLink = (string)s["DataType"] == "TIMESCHEDULE" ? links["TIMESCHEDULE"] : links["ZONE"], EdgeBasicLink = links["EdgeBasicLink"], DataFieldId = 0, DataFieldName = ""
            }).ToList();
        }

        private object Kpis(Q q)
        {
            var links = data["settingsLinks"];
            return Rows("kpis").Where(s => (string)s["site"] == "" || (string)s["site"] == q.S("siteRefNo").Trim()).Select(s => new
            {
                DataType = "KPIDATAFIELDS", DataFieldId = s["DataFieldId"], DataFieldName = s["DataFieldName"], EdgeBasicLink = links["EdgeBasicLink"],
                EdgeParameterLink = F("{0}?id={1}", links["KPIDATAFIELDS"], s["DataFieldId"]), TimeScheduleName = "", StartDay = "", EndDay = "", StartTime = "", EndTime = ""
            }).ToList();
        }
    }
}
