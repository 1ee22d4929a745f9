// Stands in for the app's web API server: the dashboard widgets (generation, eco track/eye, star track,
// case studies, MARS, eco savings), filtered from data.json by site, widget set-up and period.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace EdgeApi
{
    public partial class Api
    {
        /// <summary>The widget instance asked by id, or the site's first instance of that kind for id 0.</summary>
        private JObject Instance(string site, int id, string name) => Rows("instances")
            .FirstOrDefault(i => (string)i["WidgetName"] == name && (string)i["site"] == site.Trim() && (id == 0 || (int)i["WidgetInstanceId"] == id));

        private static List<double> Doubles(JToken t) => t.Select(v => (double)v).ToList();

        /// <summary>Hourly generation of the report day from the instance's monthly totals and daily shape.</summary>
        private object SiteGeneration(Q q)
        {
            var rows = new List<object>();
            var w = Instance(q.S("siteRefNo"), q.I("WidgetId"), "SITEGENERATION");
            var day = ReportDay(Off(q.Date("dateOfInterest")));
            Func<DateTime, double?> total = d => Off(d) >= 0 && Off(d) < w["v"].Count() ? (double)w["v"][Off(d)] / DateTime.DaysInMonth(d.Year, d.Month) : null;
            if (w == null || total(day) == null)
            {
                return rows;
            }
            var shape = Doubles(w["shape"]);
            var inc = shape.Select(s => Math.Round(total(day).Value * s / shape.Sum(), 2)).ToList();
            double avg30 = Enumerable.Range(0, 30).Select(i => total(day.AddDays(-i))).Where(t => t != null).Average().Value;
            for (int h = 0; h < inc.Count; h++)
            {
                rows.Add(new
                {
                    Time1 = day.AddHours(h), Increment = inc[h], DeviceId = w["WidgetInstanceId"].ToString(), UnitTypeId = 1, UnitId = 1, WidgetTitle = w["WidgetTitle"],
                    MaxLoad = F("{0:N1}", inc.Max()), TotalProduction = F("{0:N0}", inc.Sum()), Last30DaysAverage = F("{0:N0}", avg30), IdPerDevice = 1, PreviousDay = day,
                    Unit = w["Unit"], UtilityID = w["UtilityID"], SiteGenerationTypeID = w["SiteGenerationTypeID"], GraphPeriodId = w["GraphPeriodId"]
                });
            }
            return rows;
        }

        /// <summary>The report day's hourly use against the KPI profile at the reference year's level.</summary>
        private object EcoTrack(Q q)
        {
            var rows = new List<object>();
            var w = Instance(q.S("siterefno"), q.I("widgetsetupid"), "ECOTRACK");
            var site = Site(q.S("siterefno"));
            if (w == null || site == null)
            {
                return rows;
            }
            JObject cat = CatById((int)w["c"]), unit = UnitById((int)w["u"]);
            var day = ReportDay(Off(q.Date("dateOfInterest")));
            double? cur = Val(site, cat, unit, Off(day)), old = Val(site, cat, unit, Off(day) + 12) ?? cur;
            if (cur == null)
            {
                return rows;
            }
            List<double> shape = Doubles(w["shape"]), kpi = Doubles(w["kpi"]);
            for (int h = 0; h < shape.Count; h++)
            {
                rows.Add(new
                {
                    SiteRefNo = site["SiteRefNo"], DeviceId = cat["CategoryID"].ToString(), ProfileId = w["WidgetInstanceId"], Time1 = day.AddHours(h).ToString("yyyy-MM-dd HH:mm"),
                    DeviceVal = Math.Round(DayTotal(cur.Value, day) * shape[h] / shape.Sum(), 2), ProfileVal = Math.Round(DayTotal(old.Value, day) * kpi[h] / kpi.Sum(), 2),
                    ProfileDateTime = day.AddHours(h), ReportPath = w["ReportPath"], WidgetTitle = w["WidgetTitle"], UnitName = Short(unit)
                });
            }
            return rows;
        }

        /// <summary>The report day's hourly use and temperature against the comparison day (compareDays before).</summary>
        private object EcoEye(Q q)
        {
            var rows = new List<object>();
            var w = Instance(q.S("siterefno"), q.I("widgetsetupid"), "ECOEYE");
            var site = Site(q.S("siterefno"));
            if (w == null || site == null)
            {
                return rows;
            }
            JObject cat = CatById((int)w["c"]), unit = UnitById((int)w["u"]);
            var day = ReportDay(Off(q.Date("dateOfInterest")));
            var cmp = day.AddDays(-(int)w["compareDays"]);
            double? use = Val(site, cat, unit, Off(day)), useCmp = Val(site, cat, unit, Off(cmp));
            double? temp = StationMean((string)site["WeatherStationID"], data["temperatureUnit"]["param"], Off(day)), tempCmp = StationMean((string)site["WeatherStationID"], data["temperatureUnit"]["param"], Off(cmp));
            if (use == null || useCmp == null || temp == null || tempCmp == null)
            {
                return rows;
            }
            List<double> shape = Doubles(w["shape"]), dt = Doubles(w["temp"]);
            var u1 = shape.Select(s => Math.Round(DayTotal(use.Value, day) * s / shape.Sum(), 2)).ToList();
            var u2 = shape.Select(s => Math.Round(DayTotal(useCmp.Value, cmp) * s / shape.Sum(), 2)).ToList();
            for (int h = 0; h < shape.Count; h++)
            {
                rows.Add(new
                {
                    RowId = h + 1, time1 = day.AddHours(h), YesterdayUsage = u1[h], YesterdayTemp = Math.Round(temp.Value + dt[h], 1), PreviousTempData = Math.Round(tempCmp.Value + dt[h], 1),
                    PreviousConsumption = u2[h], OTime = F("{0:00}:00", h), IsTime1Estimated = false, IsPreviousTime1Estimated = false, TotalYesterday = Math.Round(u1.Sum(), 1),
                    TotalLastDay = Math.Round(u2.Sum(), 1), WidgetTitle = w["WidgetTitle"], ReportURL = w["ReportURL"], MinConsumption = Math.Min(u1.Min(), u2.Min()),
                    MinTemp = Math.Round(Math.Min(temp.Value, tempCmp.Value) + dt.Min(), 1), Dayname = day.DayOfWeek.ToString(), TimeGroup = h, CompareDate = cmp.ToString("yyyy-MM-dd"),
                    CriteriaList = "", CompareOptionId = w["CompareOptionId"]
                });
            }
            return rows;
        }

        /// <summary>The moving annual total of the 12 months to the date and a year before, against targets below the MAT of a year before.</summary>
        private object StarTrack(Q q)
        {
            var rows = new List<object>();
            var w = Instance(q.S("siterefno"), q.I("widgetsetupid"), "STARTRACK");
            var site = Site(q.S("siterefno"));
            if (w == null || site == null)
            {
                return rows;
            }
            JObject cat = CatById((int)w["c"]), unit = UnitById((int)w["u"]);
            int off = Off(q.Date("dateOfInterest"));
            var mats = Enumerable.Range(0, 12).Select(i => Sum(site, cat, unit, off + 11 - i, 12)).ToList();
            var prev = Enumerable.Range(0, 12).Select(i => Sum(site, cat, unit, off + 23 - i, 12)).ToList();
            double? baseline = Sum(site, cat, unit, off + 12, 12) ?? mats.FirstOrDefault(m => m != null);
            if (baseline == null)
            {
                return rows;
            }
            var targets = Doubles(w["targets"]);
            var all = mats.Concat(prev).Where(m => m != null).Select(m => m.Value).Concat(targets.Select(t => baseline.Value * (1 - t))).ToList();
            double min = Math.Floor(all.Min() * 0.95), max = Math.Ceiling(all.Max() * 1.05);
            for (int i = 0; i < 12; i++)
            {
                string time = MonthAt(off + 11 - i).ToString("yyyy-MM-dd");
                rows.Add(new { Time1 = time, Val = prev[i] == null ? null : (decimal?)Math.Round(prev[i].Value), ParameterName = "PreviousYear", OrderId = targets.Count + 2, MonthOrder = i + 1, MinScale = min, MaxScale = max, ReportTitle = w["ReportTitle"], WidgetTitle = w["WidgetTitle"] });
                rows.Add(new { Time1 = time, Val = mats[i] == null ? null : (decimal?)Math.Round(mats[i].Value), ParameterName = "MovingAnnualTotal", OrderId = targets.Count + 1, MonthOrder = i + 1, MinScale = min, MaxScale = max, ReportTitle = w["ReportTitle"], WidgetTitle = w["WidgetTitle"] });
                for (int t = 0; t < targets.Count; t++)
                {
                    rows.Add(new { Time1 = time, Val = (decimal?)Math.Round(baseline.Value * (1 - targets[t])), ParameterName = "Target" + (t + 1), OrderId = targets.Count - t, MonthOrder = i + 1, MinScale = min, MaxScale = max, ReportTitle = w["ReportTitle"], WidgetTitle = w["WidgetTitle"] });
                }
            }
            return rows;
        }

        /// <summary>Case studies of the portfolio (or site) published by the date, ranked by savings; the download variant carries the file.</summary>
        private object CaseStudies(Q q)
        {
            var sites = Sites(null, q.I("portfolioId"), q.S("siteRefNo"));
            int off = Off(q.Date("time1"));
            var list = Rows("caseStudies").Where(c => sites.Any(s => (string)s["SiteRefNo"] == (string)c["site"]) && (int)c["published"] >= off).OrderByDescending(c => (double)c["rankValue"]).ToList();
            var rows = new List<object>();
            for (int i = 0; i < list.Count; i++)
            {
                var c = list[i];
                bool download = q.B("isCasestudyDownload");
                if (download && (string)c["caseStudyFileName"] != q.S("fileName").Trim())
                {
                    continue;
                }
                foreach (var f in download ? c["fields"].Take(1) : c["fields"])
                {
                    rows.Add(new
                    {
                        DataFieldName = f[0], DataFieldValue = f[1], Unit = f[2], caseStudyFileName = c["caseStudyFileName"], siteName = Site((string)c["site"])["SiteName"],
                        fileContent = download ? File.ReadAllBytes(Path.Combine(folder, (string)c["file"])) : null, HighestRank = i + 1, UnitTypeId = f[3], fileDisplayName = c["fileDisplayName"]
                    });
                }
            }
            return rows;
        }

        /// <summary>Per site: MARS items open and closed at the month asked, with their savings and comment counts.</summary>
        private object MarsSummary(Q q)
        {
            int off = Off(q.Date("dateOfInterest"));
            var only = q.S("siteList").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            var rows = new List<object>();
            foreach (var s in Sites(UserById(q.I("loginId")), q.I("portfolioId"), q.S("siteRefNo")).Where(s => only.Length == 0 || only.Contains((string)s["SiteRefNo"])))
            {
                var items = Rows("mars").Where(m => (string)m["site"] == (string)s["SiteRefNo"] && (int)m["issued"] >= off).ToList();
                var closed = items.Where(m => (int?)m["closed"] >= off).ToList();
                var open = items.Except(closed).ToList();
                rows.Add(new
                {
                    sitename = s["SiteName"], siterefno = s["SiteRefNo"], ItemOpenCountSavings = open.Count, ItemOpenSavingsTotal = open.Sum(m => (double)m["savings"]),
                    ItemCloseCountSavings = closed.Count, ItemCloseSavingsTotal = closed.Sum(m => (double)m["savings"]), TotalEPTComments = items.Sum(m => (int)m["ept"]),
                    TotalClientComments = items.Sum(m => (int)m["client"]), SavingsCurrency = data["settings"]["currency"]
                });
            }
            return rows;
        }

        /// <summary>MARS items open at periodMonth at the site (or at every site of the login).</summary>
        private object MarsOpenItems(Q q)
        {
            int off = Off(q.Date("periodMonth"));
            var sites = Sites(UserById(q.I("loginId")), 0, q.S("siterefno")).Select(s => (string)s["SiteRefNo"]).ToList();
            return Rows("mars").Where(m => sites.Contains((string)m["site"]) && (int)m["issued"] >= off && !((int?)m["closed"] >= off)).Select(m => new
            {
                siterefno = m["site"], OpenItemSavingsTotal = m["savings"], SavingsCurrency = data["settings"]["currency"], itemid = m["itemid"], dateOfIssue = MonthAt((int)m["issued"]),
                categoryid = m["categoryid"], categoryName = m["categoryName"], itemDescription = m["itemDescription"], SavingsType = m["SavingsType"], SavingsTypeID = m["SavingsTypeID"]
            }).ToList();
        }

        /// <summary>Savings of the period type (1 day, 2 week, 3 month, 4 year) summed over the sites, as equivalent objects.</summary>
        private object EcoSavings(Q q)
        {
            int period = q.I("periodType");
            var sites = Sites(UserById(q.I("loginId")), q.I("portfolioId"), q.S("siteRefNo")).Select(s => (string)s["SiteRefNo"]).ToList();
            var rows = new List<object>();
            if (period < 1 || period > 4)
            {
                return rows;
            }
            foreach (var g in Rows("ecoSavings").Where(r => sites.Contains((string)r["site"])).GroupBy(r => (string)r["ParameterName"]))
            {
                double cur = g.Sum(r => (double)r["cur"][period - 1]), saved = g.Sum(r => (double)r["sav"][period - 1]);
                var kind = Rows("ecoObjects").First(o => (string)o["ParameterName"] == g.Key);
                var obj = kind["o"].LastOrDefault(o => Math.Abs(saved) / (double)o[1] >= 1) ?? kind["o"].First();
                double count = Math.Round(Math.Abs(saved) / (double)obj[1], 1);
                rows.Add(new
                {
                    CurrentPeriodConsumptionValue = Math.Round(cur, 2), ConsumptionUnit = kind["ConsumptionUnit"], SavingsValue = Math.Round(saved, 2), EquivalentNumberOfObjects = count,
                    ObjectName = obj[0], ObjectDescription = obj[2], ParameterName = g.Key, DataTypeID = period,
                    ObjectDetailDescription = F((string)data["ecoObjectDetail"], g.Key.ToLowerInvariant(), saved, kind["ConsumptionUnit"], count, obj[2])
                });
            }
            return rows;
        }
    }
}
