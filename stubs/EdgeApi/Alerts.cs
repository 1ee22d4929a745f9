// Stands in for the app's web API server: eco alerts, acknowledgement, comments, thresholds and the alert summary.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace EdgeApi
{
    public partial class Api
    {
        /// <summary>api/EcoAlertsApi, told apart by the parameters present (the alert list, acknowledgement, threshold changes and the current temporary threshold).</summary>
        private object EcoAlerts(Q q)
        {
            var user = UserById(q.I("loginId"));
            if (q.Has("portfolioId"))
            {
                var sites = Sites(user, q.I("portfolioId"), q.S("siteRefNo")).Select(s => (string)s["SiteRefNo"]).ToList();
                var since = Now.AddDays(-(int)data["settings"]["alertListDays"]);
                return Rows("alerts").Where(a => sites.Contains((string)a["SiteRefNo"]) && (DateTime)a["AlertDate"] >= since).OrderByDescending(a => (DateTime)a["AlertDate"]).Select(a =>
                {
                    var o = Out(a, "hoursAgo", "SourceID", "GraphTypeName", "ConsumptionGraphDeviceParameters");
                    bool access = (bool?)user?["AlertAccess"] == true;
                    o["SiteName"] = Site((string)a["SiteRefNo"])["SiteName"];
                    o["PortfolioName"] = Portfolio(Site((string)a["SiteRefNo"])["PortfolioId"])["PortFolioName"];
                    o["IsAcknowledgedWithoutCommnet"] = false;
                    o["IsUpdateTHAccess"] = o["IsAcknowledgeAccess"] = o["IsSelfLearningAccess"] = access;
                    return o;
                }).ToList();
            }
            var alert = Rows("alerts").FirstOrDefault(a => (long)a["AlertID"] == q.I("AlertId"));
            var thresholds = (JArray)data["thresholds"];
            // An alert whose alarm setup is gone cannot be acknowledged or given a threshold (the server's "Unknown Error").
            bool broken = alert == null || !Rows("alarmSetups").Any(s => (int)s["SetupID"] == (int)alert["SetupID"]);
            if (q.Has("isAcknowledged"))
            {
                if (broken)
                {
                    return -1;
                }
                string text = Decode(q.S("comments"));
                if (q.B("isAcknowledged"))
                {
                    if ((bool)alert["IsAcknowledged"])
                    {
                        return -99;
                    }
                    Acknowledge(alert, user, q.Date("acknowledgedDate"), text);
                }
                if (text != "")
                {
                    ((JArray)data["comments"]).Add(new JObject { ["alertId"] = alert["AlertID"], ["Comments"] = text, ["CommentedBy"] = FullName(user), ["CommentDateTime"] = Now.ToString("yyyy-MM-ddTHH:mm:ss") });
                }
                return 1;
            }
            if (q.Has("ValidFromDate") || q.Has("NewThreshold"))
            {
                bool temporary = q.Has("ValidFromDate");
                if (broken)
                {
                    return temporary ? 0 : -1;
                }
                if (!temporary && (bool)alert["IsAcknowledged"])
                {
                    return -99;
                }
                int id = thresholds.Select(t => (int)t["Id"]).DefaultIfEmpty(0).Max() + 1;
                thresholds.Add(new JObject
                {
                    ["Id"] = id, ["AlertId"] = alert["AlertID"], ["SetupId"] = alert["SetupID"], ["Threshold"] = q.D("NewThreshold"), ["IsBaseThreshold"] = !temporary,
                    ["ValidFrom"] = temporary ? q.Date("ValidFromDate") : Now, ["ValidTo"] = temporary ? q.Date("ValidToDate") : Now.AddDays((int)data["settings"]["suggestedThresholdDays"]),
                    ["CreateDate"] = Now, ["IsActive"] = true, ["ExistingTH"] = alert["Threshold"]
                });
                if (temporary)
                {
                    return id;
                }
                alert["Threshold"] = q.D("NewThreshold");
                Acknowledge(alert, user, Now, "");
                return 1;
            }
            var current = thresholds.Cast<JObject>().Where(t => (long)t["AlertId"] == q.I("AlertId") && (DateTime)t["ValidTo"] >= Now).OrderByDescending(t => (int)t["Id"]).FirstOrDefault();
            return current == null ? new JObject { ["Id"] = 0 } : Out(current, "AlertId", "fromHours", "toHours");
        }

        private void Acknowledge(JObject alert, JObject user, DateTime when, string comment)
        {
            alert["IsAcknowledged"] = true;
            alert["AcknowledgedBy"] = user?["LoginId"];
            alert["AcknowledgedByName"] = FullName(user);
            alert["AcknowledgedDate"] = when;
            alert["AcknowledgeComment"] = comment;
        }

        private static string FullName(JObject user) => user == null ? "" : $"{user["FirstName"]} {user["LastName"]}";

        /// <summary>The client sends comments as Base64 of UTF-8 (CommonBL.Encode); plain text is kept as it is.</summary>
        private static string Decode(string value)
        {
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(value.Replace(' ', '+')));
            }
            catch (FormatException)
            {
                return value;
            }
        }

        private object CommentHistory(Q q)
        {
            return Rows("comments").Where(c => (long)c["alertId"] == q.I("alertId")).OrderByDescending(c => (string)c["CommentDateTime"])
                .Select((c, i) => new { RowId = i + 1, CommentDateTime = c["CommentDateTime"], Comments = c["Comments"], CommentedBy = c["CommentedBy"] }).ToList();
        }

        /// <summary>Alerts of the sites asked (all of the login's for portfolio 0 and no site) in the last rennerenDays.</summary>
        private object RennerenSummary(Q q)
        {
            var sites = Sites(UserById(q.I("loginId")), q.I("portfolioId"), q.S("siteRefNo")).Select(s => (string)s["SiteRefNo"]).ToList();
            var since = Now.AddDays(-(int)data["settings"]["rennerenDays"]);
            var list = Rows("alerts").Where(a => sites.Contains((string)a["SiteRefNo"]) && (DateTime)a["AlertDate"] >= since).ToList();
            int total = list.Count, ack = list.Count(a => (bool)a["IsAcknowledged"]);
            return new
            {
                TotalAlerts = total, TotalNonAcknowledgeAlerts = total - ack, TotalAcknowledgeAlerts = ack,
                AcknowledgeAlertsPercentage = total == 0 ? 0 : Math.Round(ack * 100.0 / total, 1), NonAcknowledgeAlertsPercentage = total == 0 ? 0 : Math.Round((total - ack) * 100.0 / total, 1)
            };
        }

        private object AlertForGraph(Q q)
        {
            var alert = Rows("alerts").FirstOrDefault(a => (long)a["AlertID"] == q.I("AlertID"));
            if (alert == null)
            {
                return new JObject();
            }
            var o = Out(alert, "hoursAgo", "sourceId", "SuggestedTemporaryThreshold");
            var site = Site((string)alert["SiteRefNo"]);
            o["SiteName"] = site["SiteName"];
            o["portfolioId"] = site["PortfolioId"];
            o["PortfolioName"] = Portfolio(site["PortfolioId"])["PortFolioName"];
            o["AlertSubject"] = alert["SetupName"];
            o["AlertValueEx"] = alert["AlertValue"];
            return o;
        }
    }
}
