// Stands in for the app's web API server: portfolio and site charts, gauges, ratings, donuts and weather,
// all computed from the monthly readings in data.json for the period asked.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace EdgeApi
{
    public partial class Api
    {
        private object CategoryRows(List<JObject> sites) => Categories(sites).Select(c => new { DeviceCategory = c["DeviceCategory"], CategoryID = c["CategoryID"], UtilityID = c["UtilityID"] }).ToList();

        private object UnitRows(int categoryId, List<JObject> sites) => Units(Category(categoryId, sites))
            .Select(u => new { UnitID = u["UnitID"].ToString(), UnitName = u["UnitName"], UnitDesc = u["UnitDesc"], IsNormalizedUnit = (bool?)u["perNla"] == true ? 1 : 0 }).ToList();

        /// <summary>One current and one reference row per site: totals of <paramref name="months"/> months (12 = MAT, 1 = the month).</summary>
        private object PortfolioGraph(Q q, int months)
        {
            var sites = Sites(UserByName(q.S("loginname")), q.I("portfolioid"), "");
            int off = Off(q.Date("CurrentPeriod"));
            var cat = Category(q.I("CategoryId"), sites);
            var unit = Unit(q.S("UnitId"), cat);
            var rows = new List<object>();
            if (unit == null)
            {
                return rows;
            }
            string refText = F(T(months == 12 ? "MatRefText" : "MonthRefText"), MonthAt(off), MonthAt(off + 12));
            foreach (var s in sites)
            {
                foreach (bool isRef in new[] { false, true })
                {
                    var v = Sum(s, cat, unit, off + (isRef ? 12 : 0), months);
                    if (v != null)
                    {
                        rows.Add(new
                        {
                            siterefno = s["SiteRefNo"], SiteName = s["SiteName"], Consumptionvalue = Math.Round(v.Value, 2), UnitName = unit["UnitName"], IsRefPeriod = isRef,
                            regionID = s["regionID"], NLAValue = s["NLAValue"], WeatherStationID = s["WeatherStationID"], RefPeriodText = refText, UnitTypeID = unit["UnitTypeID"],
                            UnitID = unit["UnitID"], DeviceCategoryName = cat["DeviceCategory"], DisplayUnitName = unit["UnitName"], IsSelected = false
                        });
                    }
                }
            }
            return rows;
        }

        /// <summary>Portfolio savings: MAT (date1 form) or month (loginId form) savings against the year before, and the total since inception.</summary>
        private object PortfolioSemiCircle(Q q)
        {
            bool monthly = q.Has("loginId");
            int pid = q.I("portfolioId"), off = Off(q.Date(monthly ? "DateOfInterest" : "date1")), months = monthly ? 1 : 12;
            var sites = Sites(monthly ? UserById(q.I("loginId")) : null, pid, "");
            var p = Portfolio(pid);
            var result = new JObject { ["PortFolioName"] = p?["PortFolioName"], ["Time1"] = MonthAt(off).ToString("MMM yyyy", Inv) };
            foreach (var k in Rows("semicircle"))
            {
                JObject cat = CatById((int)k["c"]), unit = UnitById((int)k["u"]);
                double saved = 0, reference = 0, acc = (double?)p?["acc"]?[(string)k["k"]] ?? 0;
                bool any = false;
                foreach (var s in sites)
                {
                    double? cur = Sum(s, cat, unit, off, months), old = Sum(s, cat, unit, off + 12, months);
                    if (cur != null && old != null)
                    {
                        any = true;
                        saved += old.Value - cur.Value;
                        reference += old.Value;
                    }
                    for (int m = off; Val(s, cat, unit, m + 12) != null; m++)
                    {
                        acc += Val(s, cat, unit, m + 12).Value - (Val(s, cat, unit, m) ?? 0);
                    }
                }
                if (!any)
                {
                    continue;
                }
                double div = (double?)k["div"] ?? 1, pct = reference == 0 ? 0 : saved / reference * 100;
                bool cost = k["label"] == null;
                result["ACC" + k["k"]] = cost ? F("{0}{1:N0}", data["settings"]["currency"], acc) : F("{0:N0}|{1}", acc / div, k["label"]);
                result["MAT" + k["k"]] = cost ? F("{0}{1:N0}", data["settings"]["currency"], saved) : F("{0:N0}|{1}", saved / div, k["label"]) + ((string)k["k"] == "Energy" || (string)k["k"] == "Water" ? F("|{0:N1}%", pct) : "");
            }
            return result;
        }

        /// <summary>NABERS stars of a site, or the portfolio's average to the nearest half star, as rated at the date.</summary>
        private object Rating(Q q)
        {
            int off = Off(q.Date("dateOfinterest"));
            // The portfolio's sites (one when siteRefno is given); portfolio 0 is none.
            var sites = q.I("portfolioId") == 0 ? new List<JObject>() : Sites(null, q.I("portfolioId"), q.S("siteRefno"));
            var ratings = sites.Select(s => s["ratings"].Where(r => (int)r[0] >= off).OrderBy(r => (int)r[0]).FirstOrDefault()).Where(r => r != null).ToList();
            if (ratings.Count == 0)
            {
                return new { EnergyRating = (decimal?)null, WaterRating = (decimal?)null };
            }
            return new { EnergyRating = Math.Round(ratings.Average(r => (decimal)r[1]) * 2) / 2, WaterRating = Math.Round(ratings.Average(r => (decimal)r[2]) * 2) / 2 };
        }

        /// <summary>Twelve months ending at CurrentPeriod and the same months a year before, plus the site's outside temperature.</summary>
        private object SiteGraph(Q q)
        {
            var rows = new List<object>();
            var site = Site(q.S("siteRefNo"));
            if (site == null)
            {
                return rows;
            }
            int off = Off(q.Date("CurrentPeriod"));
            var cat = Category(q.I("CategoryID"), new[] { site });
            var unit = Unit(q.S("UnitID"), cat);
            var temp = data["temperatureUnit"];
            for (int m = off + 11; m >= off && unit != null; m--)
            {
                foreach (bool isRef in new[] { false, true })
                {
                    int at = m + (isRef ? 12 : 0);
                    var v = Val(site, cat, unit, at);
                    var t = StationMean((string)site["WeatherStationID"], temp["param"], at);
                    string heading = F(T("SiteHeading"), site["SiteName"], cat["DeviceCategory"]);
                    if (v != null)
                    {
                        rows.Add(new
                        {
                            monthNo = MonthAt(at).Month, Consumptionvalue = Math.Round(v.Value, 2), UnitTypeID = unit["UnitTypeID"], UnitID = unit["UnitID"], UnitName = unit["UnitName"],
                            siterefno = site["SiteRefNo"], SiteName = site["SiteName"], IsRefPeriod = isRef, deviceCategoryID = cat["CategoryID"], DataHeadingText = heading,
                            DeviceCategoryName = cat["DeviceCategory"], DisplayUnitName = unit["UnitName"], IsCumulative = false, monthYearDate = MonthAt(at).ToString("MMMM yyyy", Inv)
                        });
                    }
                    if (t != null)
                    {
                        rows.Add(new
                        {
                            monthNo = MonthAt(at).Month, Consumptionvalue = Math.Round(t.Value, 1), UnitTypeID = temp["UnitTypeID"], UnitID = temp["UnitID"], UnitName = temp["UnitName"],
                            siterefno = site["SiteRefNo"], SiteName = site["SiteName"], IsRefPeriod = isRef, deviceCategoryID = 0, DataHeadingText = heading,
                            DeviceCategoryName = cat["DeviceCategory"], DisplayUnitName = unit["UnitName"], IsCumulative = false, monthYearDate = MonthAt(at).ToString("MMMM yyyy", Inv)
                        });
                    }
                }
            }
            return rows;
        }

        /// <summary>Per category of one utility (GHG, category 1, left out): the month and the same month a year before, per day unless isMonthly.</summary>
        private object UtilityBreakdown(Q q)
        {
            var site = Site(q.S("siterefno"));
            int off = Off(q.Date("startDate")), utility = q.I("utilityID");
            var rows = new List<object>();
            foreach (var cat in site == null ? new List<JObject>() : Categories(new[] { site }).Where(c => (int)c["UtilityID"] == utility && (int)c["CategoryID"] != 1))
            {
                var unit = Units(cat).First();
                foreach (bool isRef in new[] { false, true })
                {
                    int at = off + (isRef ? 12 : 0);
                    var v = Val(site, cat, unit, at);
                    if (v != null)
                    {
                        double value = q.B("isMonthly") ? v.Value : v.Value / DateTime.DaysInMonth(MonthAt(at).Year, MonthAt(at).Month);
                        rows.Add(new
                        {
                            siterefno = site["SiteRefNo"], DeviceCategory = cat["DeviceCategory"], unitName = Short(unit), categoryID = cat["CategoryID"], utilityTypeId = utility,
                            ConsumptionValue = Math.Round(value, 2), isReference = isRef, unitTypeId = unit["UnitTypeID"], unitID = unit["UnitID"], catDisplayname = cat["DeviceCategory"]
                        });
                    }
                }
            }
            return rows;
        }

        /// <summary>Per category of the site: savings in % of the year before over 12 months (MAT) or the month (Renneren).</summary>
        private object SiteSemiCircle(Q q, int months)
        {
            var site = Site(q.S("siterefno"));
            int off = Off(q.Date("currentPeriod")), id = 0;
            var rows = new List<object>();
            foreach (var cat in site == null ? new List<JObject>() : Categories(new[] { site }))
            {
                var unit = Units(cat).First();
                double? cur = Sum(site, cat, unit, off, months), old = Sum(site, cat, unit, off + 12, months);
                if (cur == null || old == null)
                {
                    continue;
                }
                double saved = old.Value - cur.Value, pct = old.Value == 0 ? 0 : saved / old.Value * 100;
                rows.Add(new
                {
                    ID = ++id, CategoryID = cat["CategoryID"], UtilityID = cat["UtilityID"], CategoryName = cat["DeviceCategory"], ReportPeriodValue = Math.Round(pct, 1),
                    UnitTypeID = unit["UnitTypeID"], UnitID = unit["UnitID"], UnitText = T("SemiUnit"), CategoryFullName = F(T("SemiTooltip"), cat["DeviceCategory"], saved, Short(unit), pct)
                });
            }
            return rows;
        }

        /// <summary>Yearly site parameters: MAT to the month asked (current) and to the same month a year before (reference); none without current readings.</summary>
        private object SiteData(Q q)
        {
            var site = Site(q.S("siterefno"));
            int off = Off(q.Date("time1"));
            var rows = new List<object>();
            bool any = false;
            foreach (var p in site == null ? new List<JObject>() : Rows("siteData").ToList())
            {
                foreach (int at in new[] { off, off + 12 })
                {
                    string val = p["field"] != null ? F("{0:N0}", site[(string)p["field"]]) : "";
                    if (p["field"] == null)
                    {
                        var v = Sum(site, CatById((int)p["c"]), UnitById((int)p["u"]), at, 12);
                        val = v == null ? "" : F(v < 1000 ? "{0:N1}" : "{0:N0}", v);
                        any |= at == off && v != null;
                    }
                    rows.Add(new { ParameterName = p["ParameterName"], Val = val, ParaGroupId = p["ParaGroupId"], Time1 = MonthAt(at) });
                }
            }
            return any ? rows : new List<object>();
        }

        /// <summary>Donut set-ups and data: portfolio sections are the set-up's sites, site sections its categories; values are MAT savings.</summary>
        private object Donut(Q q)
        {
            if (!q.Has("donutChartSetupID"))
            {
                var site = Site(q.S("siterefno"));
                return site == null ? new List<JObject>() : Rows("siteDonuts").Where(d => d["cats"].Any(c => Series(site, (int)c) != null)).Select(d => Out(d, "cats", "u", "DataComparisonType")).ToList();
            }
            int off = Off(q.Date("currentMonth")), id = q.I("donutChartSetupID");
            var rows = new List<object>();
            bool siteLevel = q.Has("siterefno");
            var setup = siteLevel ? Rows("siteDonuts").FirstOrDefault(d => (int)d["DonutChartSetupID"] == id || (id == 0 && (bool)d["IsDefault"]))
                : Rows("donuts").FirstOrDefault(d => (int)d["portfolio"] == q.I("portfolioID") && ((int)d["DonutChartSetupID"] == id || (id == 0 && (int)d["IsDefault"] == 1)));
            if (setup == null)
            {
                return rows;
            }
            var unit = UnitById((int)setup["u"]);
            var sections = siteLevel
                ? setup["cats"].Select(c => (site: Site(q.S("siterefno")), cat: CatById((int)c), id: (object)(int)c, name: (string)CatById((int)c)["DeviceCategory"]))
                : Sites(UserById(q.I("LoginID")), q.I("portfolioID"), "").Where(s => In(setup["sites"], s["SiteRefNo"])).Select(s => (site: s, cat: CatById((int)setup["c"]), id: (object)(string)s["SiteRefNo"], name: (string)s["SiteName"]));
            foreach (var x in sections.Where(x => x.site != null))
            {
                double? cur = Sum(x.site, x.cat, unit, off, 12), old = Sum(x.site, x.cat, unit, off + 12, 12);
                if (cur != null && old != null)
                {
                    rows.Add(new
                    {
                        UnitTypeID = unit["UnitTypeID"], UnitID = unit["UnitID"], SectionID = x.id, SectionName = x.name, SectionValue = Math.Round(old.Value - cur.Value, 2), UnitName = Short(unit),
                        DataComparisonType = setup["DataComparisonType"], DonutChartDataType = setup["DataDisplayType"], DonutChartTitle = setup["DonutChartTitle"], CompareWith = Mon(off + 12)
                    });
                }
            }
            return rows;
        }

        /// <summary>Each weather station of the sites asked (a donut's sites, a site, or the portfolio): the month against the same month a year before.</summary>
        private object Weather(Q q)
        {
            var sites = Sites(UserById(q.I("loginId")), q.I("portfolioId"), q.S("siteRefNo"));
            var donut = Rows("donuts").FirstOrDefault(d => (int)d["DonutChartSetupID"] == q.I("donutChartSetupId"));
            if (donut != null)
            {
                sites = sites.Where(s => In(donut["sites"], s["SiteRefNo"])).ToList();
            }
            int off = Off(q.Date("dateOfInterest"));
            var stations = sites.GroupBy(s => (string)s["WeatherStationID"]).OrderByDescending(g => g.Count()).Select(g => g.Key).ToList();
            var rows = new List<object>();
            foreach (var st in Rows("stations").Where(s => stations.Contains((string)s["WeatherStationNumber"])).OrderBy(s => stations.IndexOf((string)s["WeatherStationNumber"])))
            {
                foreach (var p in st["p"].Where(p => off + 12 < p["v"].Count()))
                {
                    rows.Add(new
                    {
                        RefPeriodData = F("{0:0.0}", p["v"][off + 12]), CurrentPeriodData = F("{0:0.0}", p["v"][off]), ParameterName = p["ParameterName"], Unit = p["Unit"],
                        WeatherStationNumber = st["WeatherStationNumber"], HighestNumber = stations[0], stationName = st["stationName"], RefPeriodTime = Mon(off + 12), CurrentTime = Mon(off),
                        bomParameterId = p["bomParameterId"]
                    });
                }
            }
            return rows;
        }
    }
}
