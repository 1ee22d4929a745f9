using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.Runtime;
using EDGE4App.Droid;
using TorreRa;
using TorreRa.Helpers;
using TorreRa.Models;
using TorreRa.SemiCircle;
using TorreRa.SitePerformance;
using TorreRa.ViewModels;
using Xunit;

namespace EDGE4App.Tests
{
    /// <summary>The dashboard's gauge (J7) and main charts (J8a, J8b); expected points come from the server through the core's classes.</summary>
    [Collection("ApiServer")]
    public class ChartJobTests
    {
        private static HomeActivity Home => (HomeActivity)Device.TopActivity;

        private static T Get<T>(System.Threading.Tasks.Task<T> task) => task.GetAwaiter().GetResult();

        private static string Pref(string key) => new AppPreferences(Android.App.Application.Context).getKey(key);

        private static string Series(IEnumerable<(string, double?)> points) => string.Join(", ", points.Select(p => p.Item1 + "=" + (p.Item2 ?? 0).ToString("G", CultureInfo.InvariantCulture)));

        // The portfolio chart's reference and current bars as printed, sites sorted as the app sorts them.
        private static string Bars(string unitId, int category, bool byNla)
        {
            var rows = Get(new PortfolioViewModel().GetSitesForPortfolioGraph(1, Home.dateOfInterest, "demo", unitId, category, false));
            var sorted = rows.OrderBy(r => byNla ? r.NLAValue : r.regionID).ThenBy(r => r.SiteName).ToList();
            return "BarSeries: " + Series(sorted.Where(r => r.IsRefPeriod == true).Select(r => (r.SiteName, r.Consumptionvalue)))
                + " | BarSeries: " + Series(sorted.Where(r => r.IsRefPeriod == false).Select(r => (r.SiteName, r.Consumptionvalue)));
        }

        // The site chart's months as printed: the value binding rounds to whole numbers.
        private static string Months(IList<SeriesModel> data) => Series(data.Select(m => (m.monthNo, (double?)Convert.ToInt32(m.ConsumptionValue ?? 0))));

        private static string[] Saved(string prefix) => Directory.GetFiles(Path.Combine(Device.Dir, "sdcard", "Download"), prefix + "*");

        [Fact]
        public void GaugeShowsPortfolioSavingsAndSiteCategoriesWithTheirTooltips()
        {
            string s = AppScreen.LogIn("demo", "Demo@1234");
            var p = Get(new PortfolioViewModel().GetSemicircleContentForPortfolioGraph(1, Home.loginId, Home.dateOfInterest, false));
            Assert.Contains("portfolioSavingsAsofDate TextView \"As of  " + p.Time1 + "\"", s);
            Assert.Contains("costsavingVal TextView \"" + p.ACCCost + "\"", s);
            Assert.Contains("energyVal TextView \"" + p.ACCEnergy.Split('|')[0] + "\"", s);
            Assert.Contains("energyUOMVal TextView \"" + p.ACCEnergy.Split('|')[1] + "\"", s);
            Assert.Contains("co2Val TextView \"" + p.ACCCo2.Split('|')[0] + "\"", s);
            Assert.Contains("waterVal TextView \"" + p.ACCWater.Split('|')[0] + "\"", s);
            Assert.Contains("costmavsVal TextView \"" + p.MATCost + "\"", s);
            Assert.Contains("tvmenergyValUOM2 TextView \"" + p.MATEnergy.Split('|')[2] + "\"", s);
            Assert.Contains("tvmco2val TextView \"" + p.MATCo2.Split('|')[0] + "\"", s);
            Assert.Contains("tvmwaterval TextView \"" + p.MATWater.Split('|')[0] + "\"", s);

            s = AppScreen.Do(() => Device.Select("spinnerSitesHome", "Harbour Tower"));
            var m = Get(new SemiCircleBL().ConvertIntoSemiCircleDisplayModel("1001", Home.dateOfInterest, Home.loginId));
            var rows = m.semiCircleDataList;
            Assert.Contains("listview ListView " + rows.Count + " rows", s);
            for (int i = 0; i < rows.Count; i++)
            {
                string n = i == 0 ? "" : "#" + (i + 1);
                Assert.Contains("saveNameChildTextView" + n + " TextView \"" + rows[i].Heading + "\"", s);
                Assert.Contains("kpiListValueTextView" + n + " TextView \"" + rows[i].Value.ToString("n0") + "\"", s);
            }
            // The half ring: a grey half of 50, the categories scaled to fill the other half.
            var cats = m.categorySeries.Where(c => c.Name != "Empty").ToList();
            Assert.Contains("RadPieChartView DoughnutSeries: " + Series(new[] { ("0", (double?)50) }.Concat(cats.Select((c, i) => ((i + 1).ToString(), (double?)(c.Amount * 50 / cats.Sum(x => x.Amount)))))), s);
            Assert.Contains("toast: " + rows[1].TooltipText, AppScreen.Do(() => Device.Item("listview", 1)));
        }

        [Fact]
        public void PortfolioChartShowsEachSitesBarsAndRebindsOnEveryPicker()
        {
            string s = AppScreen.LogIn("demo", "Demo@1234");
            Assert.Contains("PGraphAxis RelativeLayout", s);
            Assert.Contains("RadCartesianChartView " + Bars("", 0, false), s);
            Assert.Contains("pieceSoldTextView TextView", AppScreen.Do(() => Device.Item("RadCartesianChartView", 7, 2)));

            var web = new WebApiCall();
            int gas = Get(web.PortfolioGraphCategoryListCall(Home.loginId, 0, 0, true, 1)).Single(c => c.DeviceCategory == "Gas").CategoryID.Value;
            AppScreen.Do(() => Device.Tap("Cat"));
            s = AppScreen.Do(() => Device.Select("spinCategory", "Gas"));
            Assert.Contains("RadCartesianChartView " + Bars("", gas, false), s);
            Assert.Equal("Gas", Pref("DefaultCategory"));

            string cost = Get(web.PortfolioGraphUnitsListCall(1, gas)).Single(u => u.UnitName == "Gas Cost ($)").UnitID;
            AppScreen.Do(() => Device.Tap("Unit"));
            s = AppScreen.Do(() => Device.Select("spinUnit", "Gas Cost ($)"));
            Assert.Contains("RadCartesianChartView " + Bars(cost, gas, false), s);
            Assert.Contains("txtPortfolioUnit TextView \"($)\"", s);
            Assert.Equal("Gas Cost ($)", Pref("DefaultUnit"));

            AppScreen.Do(() => Device.Tap("Sort"));
            s = AppScreen.Do(() => Device.Select("spinSortOptions", "Sort by NLA"));
            Assert.Contains("RadCartesianChartView " + Bars(cost, gas, true), s);
            Assert.Equal("Sort by NLA", Pref("Sorting"));

            Assert.Contains("toast: Image has been saved to this device", AppScreen.Do(() => Device.Tap("imgbtnSavePng")));
            Assert.Single(Saved("PortfolioGraph"));
        }

        [Fact]
        public void PortfolioSiteLabelsSwitchTheWidgetsAndSelectTheSiteAndPickersNeedTheNetwork()
        {
            string s = AppScreen.LogIn("demo", "Demo@1234");
            string alerts = s.Substring(s.IndexOf("Eco_Count"), s.IndexOf("Eco_List") - s.IndexOf("Eco_Count"));
            s = AppScreen.Do(() => Device.Tap("Harbour Tower"));
            Assert.Contains("SAVINGS BY END USE", s);
            Assert.Contains("spinnerSitesHome Spinner \"Portfolio Overview\"", s);
            s = AppScreen.Do(() => Device.Tap("Harbour Tower"));
            Assert.Contains("SAVINGS BY SITE", s);
            Assert.Contains(alerts, s);

            Device.Offline = true;
            foreach (string picker in new[] { "Cat", "Unit", "Sort" })
            {
                Assert.Contains("toast: No network connection.", AppScreen.Do(() => Device.Tap(picker)));
            }
            Device.Offline = false;

            s = AppScreen.Do(() => Device.LongTap("Quay Plaza"));
            Assert.Contains("spinnerSitesHome Spinner \"Quay Plaza\"", s);
            Assert.Contains("Quay Plaza - Electricity by month", s);
        }

        [Fact]
        public void SiteChartShowsTwelveMonthsTotalsAndTemperaturesAndAMonthTapReloadsTheWidgets()
        {
            AppScreen.LogIn("demo", "Demo@1234");
            string s = AppScreen.Do(() => Device.Select("spinnerSitesHome", "Harbour Tower"));
            var d = Get(new SitePerformanceBL().ConvertIntoSitePerformanceDisplayObject("1001", Home.dateOfInterest, Home.loginId, "", 0));
            var col = d.ColumnSeriesData;
            Assert.Contains("RadCartesianChartView BarSeries: " + Months(col.ColumnEmptySeriesData.Select(m => new SeriesModel { monthNo = m.monthNo }).ToList())
                + " | BarSeries: " + Months(col.ColumnRefSeriesData) + " | BarSeries: " + Months(col.ColumnCurrentSeriesData), s);
            Assert.Contains("BarSeries: 0=0, Current=" + Convert.ToInt32(d.BarSeriesData.CurrentSeriesData[0].ConsumptionValue)
                + " | BarSeries: 0=0, Reference=" + Convert.ToInt32(d.BarSeriesData.RefSeriesData[0].ConsumptionValue), s);
            Assert.Contains("LineSeries: " + Months(d.LineSeriesData.LineRefSeriesData) + " | LineSeries: " + Months(d.LineSeriesData.LineCurrentSeriesData), s);

            // The first current bar is the oldest month of the twelve.
            string month = DateTime.Parse(Home.dateOfInterest, CultureInfo.InvariantCulture).AddMonths(-11).ToString("MMM yy");
            s = AppScreen.Do(() => Device.Item("RadCartesianChartView", 24));
            Assert.Contains("textDate TextView \"" + month + "\"", s);
            Assert.Contains("textViewMonthName TextView \"" + month + "\"", s);
            Assert.Contains("hlblYear2 TextView \"" + month + "\"", s);
            Assert.Contains("MAT - " + month + " kWh", s);

            AppScreen.Do(() => Device.Tap("linearLayoutCategory"));
            s = AppScreen.Do(() => Device.Select("spinnerCategory", "Gas"));
            int gas = Get(new SitePerformanceBL().SitePerformanceCategoryCall(Home.loginId, 0, 0, true, "1001")).Single(c => c.DeviceCategory == "Gas").CategoryID;
            d = Get(new SitePerformanceBL().ConvertIntoSitePerformanceDisplayObject("1001", Home.dateOfInterest, Home.loginId, "", gas));
            Assert.Contains(" | BarSeries: " + Months(d.ColumnSeriesData.ColumnRefSeriesData) + " | BarSeries: " + Months(d.ColumnSeriesData.ColumnCurrentSeriesData), s);
            Assert.Contains("Harbour Tower - Gas by month", s);

            Assert.Contains("toast: Image has been saved to this device", AppScreen.Do(() => Device.Tap("btnSscreenCapture")));
            Assert.Single(Saved("SiteGraph"));
            Device.Offline = true;
            Assert.Contains("toast: No internet connection.", AppScreen.Do(() => Device.Tap("linearLayoutUnit")));
            Device.Offline = false;
        }

        [Fact]
        public void GaugeAndChartsShowNoDataWhenTheServerHasNone()
        {
            string s = AppScreen.LogIn("alerts", "Alerts@1234");
            var p = Get(new PortfolioViewModel().GetSemicircleContentForPortfolioGraph(9, Home.loginId, Home.dateOfInterest, false));
            Assert.Null(p.ACCCost ?? p.ACCEnergy ?? p.ACCCo2 ?? p.ACCWater ?? p.MATCost ?? p.MATEnergy ?? p.MATCo2 ?? p.MATWater);
            Assert.Empty(Get(new PortfolioViewModel().GetSitesForPortfolioGraph(9, Home.dateOfInterest, "alerts", "", 0, false)));
            Assert.Contains("tvsemicirclenodata TextView \"No data available\"", s);
            Assert.Contains("txtPortfolioNoDataAvailable TextView \"No data available\"", s);
            Assert.Contains("txtSelectedCategory TextView \"Category\"", s);
            Assert.Contains("Unit RelativeLayout (disabled)", s);

            s = AppScreen.Do(() => Device.Select("spinnerSitesHome", "1"));
            Assert.Contains("tvsemicirclenodata TextView \"No data available\"", s);
            Assert.Contains("textViewNoData TextView \"No data available\"", s);
            Assert.Contains("btnSscreenCapture ImageView (disabled)", s);
        }
    }
}
