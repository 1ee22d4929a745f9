/*
 * Checks the dashboard's gauge, portfolio bar chart and site monthly chart by logging in as users
 * with different data. Each test drives the site, category, unit and sort pickers and reads the
 * printed chart series, labels and toasts. Expected numbers are worked out from the server's data.
 * Picker choices are confirmed in the saved preferences through Pref, and the site chart's month
 * labels are tied to the home screen's date of interest through Home. Offline steps set
 * Device.Offline and clear it again before the test goes on.
 */
using System;
using System.Globalization;
using Android.Runtime;
using EDGE4App.Droid;
using TorreRa.Helpers;
using Xunit;

namespace EDGE4App.Tests
{
    /// <summary>
    /// The dashboard's gauge and main charts. Expected values are worked out from stubs/EdgeApi/data.json, whose
    /// month arrays count back from the current month (Harbour Tower electricity: this month 336,014 kWh, the same
    /// month a year before 377,876; twelve months 3,530,994 against 3,854,253).
    /// </summary>
    [Collection("ApiServer")]
    public class ChartJobTests
    {
        /// <summary>
        /// The cast throws if the top screen is not the home screen, so this is read only after
        /// login.
        /// </summary>
        private static HomeActivity Home => (HomeActivity)Device.TopActivity;

        /// <summary>
        /// Reads the value the app stored under key, to show that a picker choice persists.
        /// </summary>
        private static string Pref(string key) => new AppPreferences(Android.App.Application.Context).getKey(key);

        /// <summary>
        /// The month name in the current culture, taken once when the class loads; chart labels are
        /// expected in the same form.
        /// </summary>
        private static readonly string ThisMonth = DateTime.Now.ToString("MMM");

        [Fact]
        public void GaugeShowsPortfolioSavingsAndSiteCategoriesWithTheirTooltips()
        {
            string s = AppScreen.LogIn("demo", "Demo@1234");
            // The date uses invariant month names and two spaces after "As of", exactly as
            // printed.
            Assert.Contains("portfolioSavingsAsofDate TextView \"As of  " + DateTime.Now.ToString("MMM yyyy", CultureInfo.InvariantCulture) + "\"", s);
            // Electricity saved over the three sites: 7,113,100 - 6,530,851 = 582,249 kWh, 8.2 %, at $0.24 a kWh.
            Assert.Contains("costmavsVal TextView \"$139,740\"", s);
            // $139,740 is 582,249 × 0.24 = 139,739.76 rounded; 582 is the same saving in
            // thousands, and 582,249 / 7,113,100 = 8.19 % shows as 8.2%.
            Assert.Contains("tvmenergyval TextView \"582\"", s);
            Assert.Contains("tvmenergyValUOM2 TextView \"8.2%\"", s);
            Assert.Contains("co2UOMVal TextView \"t CO2-e\"", s);
            Assert.Contains("waterUOMVal TextView \"kL\"", s);

            s = AppScreen.Do(() => Device.Select("spinnerSitesHome", "Harbour Tower"));
            Assert.Contains("listview ListView 6 rows", s);
            Assert.Contains("saveNameChildTextView#3 TextView \"HVAC\"", s);
            Assert.Contains("kpiListValueTextView#3 TextView \"13\"", s);
            // The half ring: a grey half of 50, electricity 8, HVAC 13 and lighting 5 scaled to fill the other half.
            Assert.Contains("RadPieChartView DoughnutSeries: 0=50, 1=15.384615384615385, 2=25, 3=9.615384615384615", s);
            // 3,854,253 − 3,530,994 = 323,259 kWh, and 323,259 / 3,854,253 = 8.39 %, shown as
            // 8.4%.
            Assert.Contains("toast: Electricity: 323,259 kWh saved (8.4%)", AppScreen.Do(() => Device.Item("listview", 1)));
        }

        [Fact]
        public void GaugeOfASiteWithGasOnlyDrawsTheSiteRing()
        {
            AppScreen.LogIn("gasworks", "Gasworks@1234");
            string s = AppScreen.Do(() => Device.Select("spinnerSitesHome", "Gasworks Depot"));
            Assert.Contains("saveNameChildTextView TextView \"Gas\"", s);
            // Gas is listed but not charted: the grey half and the site ring's 25/25/50 placeholder.
            Assert.Contains("semiGraph FrameLayout", s);
            // The 25/25/50 placeholder is halved to 12.5/12.5/25 so it fills the half beside the
            // grey 50.
            Assert.Contains("RadPieChartView DoughnutSeries: 0=50, 1=12.5, 2=12.5, 3=25", s);
        }

        [Fact]
        public void UnitPickerOpenedBeforeTheUnitsLoadOffersNoData()
        {
            AppScreen.Start();
            AppScreen.Do(() => Device.Tap("buttonAgree"));
            Device.Type("txtLoginName", "demo");
            Device.Type("txtPassword", "Demo@1234");
            Device.Tap("buttonLogin");
            // Runs the app request by request until the Unit control exists, and stops early once
            // RunUntilHttp returns false. Unit is then tapped without first letting the app
            // settle.
            while (Device.FindView("Unit") == null && Device.RunUntilHttp())
            {
                System.Threading.Thread.Sleep(20);
            }
            Assert.Contains("spinUnit Spinner \"No Data Available\" [No Data Available]", AppScreen.Do(() => Device.Tap("Unit")));
        }

        [Fact]
        public void PortfolioChartShowsEachSitesBarsAndRebindsOnEveryPicker()
        {
            string s = AppScreen.LogIn("demo", "Demo@1234");
            Assert.Contains("PGraphAxis RelativeLayout", s);
            // Each site has two bar series: the earlier twelve months, then the latest twelve.
            // Harbour Tower's 3,854,253 and 3,530,994 are the twelve-month totals from the class
            // summary.
            Assert.Contains("RadCartesianChartView BarSeries: Dockside Centre=1280079, Harbour Tower=3854253, Quay Plaza=1978768 | BarSeries: Dockside Centre=1180661, Harbour Tower=3530994, Quay Plaza=1819196", s);
            Assert.Contains("pieceSoldTextView TextView", AppScreen.Do(() => Device.Item("RadCartesianChartView", 7, 2)));

            AppScreen.Do(() => Device.Tap("Cat"));
            s = AppScreen.Do(() => Device.Select("spinCategory", "Gas"));
            Assert.Contains("Quay Plaza=2443280 | BarSeries: Dockside Centre=1580978", s);
            // A picker choice is stored in preferences as well as redrawing the bars.
            Assert.Equal("Gas", Pref("DefaultCategory"));

            AppScreen.Do(() => Device.Tap("Unit"));
            s = AppScreen.Do(() => Device.Select("spinUnit", "Gas Cost ($)"));
            Assert.Contains("Quay Plaza=51308.88 | BarSeries: Dockside Centre=33200.54", s);
            // The unit label shows only the bracketed part of "Gas Cost ($)".
            Assert.Contains("txtPortfolioUnit TextView \"($)\"", s);
            Assert.Equal("Gas Cost ($)", Pref("DefaultUnit"));

            AppScreen.Do(() => Device.Tap("Sort"));
            s = AppScreen.Do(() => Device.Select("spinSortOptions", "Sort by NLA"));
            // Sort by NLA reorders the bars as Dockside Centre, Quay Plaza, Harbour Tower, instead
            // of the alphabetical order seen before.
            Assert.Contains("BarSeries: Dockside Centre=34932.05, Quay Plaza=51308.88, Harbour Tower=95768.4 | BarSeries: Dockside Centre=33200.54", s);
            Assert.Equal("Sort by NLA", Pref("Sorting"));

            Assert.Contains("toast: Image has been saved to this device", AppScreen.Do(() => Device.Tap("imgbtnSavePng")));
            // Saved confirms exactly one PortfolioGraph file and that its name has no ':'.
            Assert.Single(AppScreen.Saved("PortfolioGraph"));
        }

        [Fact]
        public void PortfolioSiteLabelsSwitchTheWidgetsAndSelectTheSiteAndPickersNeedTheNetwork()
        {
            string s = AppScreen.LogIn("demo", "Demo@1234");
            // The alerts widget's text from its count up to its list is kept, so it can be
            // compared after switching back.
            string alerts = s.Substring(s.IndexOf("Eco_Count"), s.IndexOf("Eco_List") - s.IndexOf("Eco_Count"));
            // Tapping a site label shows that site's widgets while the picker still reads
            // Portfolio Overview; a second tap returns to the portfolio.
            s = AppScreen.Do(() => Device.Tap("Harbour Tower"));
            Assert.Contains("SAVINGS BY END USE", s);
            Assert.Contains("spinnerSitesHome Spinner \"Portfolio Overview\"", s);
            s = AppScreen.Do(() => Device.Tap("Harbour Tower"));
            Assert.Contains("SAVINGS BY SITE", s);
            Assert.Contains(alerts, s);

            // Offline, each picker answers with a toast instead of opening.
            Device.Offline = true;
            foreach (string picker in new[] { "Cat", "Unit", "Sort" })
            {
                Assert.Contains("toast: No network connection.", AppScreen.Do(() => Device.Tap(picker)));
            }
            Device.Offline = false;

            // A long tap selects the site in the picker and loads its monthly chart.
            s = AppScreen.Do(() => Device.LongTap("Quay Plaza"));
            Assert.Contains("spinnerSitesHome Spinner \"Quay Plaza\"", s);
            Assert.Contains("Quay Plaza - Electricity by month", s);
        }

        [Fact]
        public void SiteChartShowsTwelveMonthsTotalsAndTemperaturesAndAMonthTapReloadsTheWidgets()
        {
            AppScreen.LogIn("demo", "Demo@1234");
            string s = AppScreen.Do(() => Device.Select("spinnerSitesHome", "Harbour Tower"));
            // This month's reference bar is 377,876 and its current bar 336,014, as in the class
            // summary.
            Assert.Contains(ThisMonth + "=377876 | BarSeries: ", s);
            Assert.Contains(ThisMonth + "=336014", s);
            Assert.Contains("BarSeries: 0=0, Current=3530994 | BarSeries: 0=0, Reference=3854253", s);
            // The totals are the sums of the columns, in the columns' unit.
            Assert.Contains("TextView \"3,854,253 kWh\"", s);
            Assert.Contains("TextView \"3,530,994 kWh\"", s);
            // The outside temperature: the mean of the month's mean maximum 29.9 and minimum 22.5.
            Assert.Contains(ThisMonth + "=26 | LineSeries: ", s);

            // The first current bar is the oldest month of the twelve.
            string month = DateTime.Parse(Home.dateOfInterest, CultureInfo.InvariantCulture).AddMonths(-11).ToString("MMM yy");
            // Tapping this chart item moves the date, month and year labels and the MAT title to
            // month, which is the date of interest minus eleven months in the current culture's
            // "MMM yy" form.
            s = AppScreen.Do(() => Device.Item("RadCartesianChartView", 24));
            Assert.Contains("textDate TextView \"" + month + "\"", s);
            Assert.Contains("textViewMonthName TextView \"" + month + "\"", s);
            Assert.Contains("hlblYear2 TextView \"" + month + "\"", s);
            Assert.Contains("MAT - " + month + " kWh", s);

            AppScreen.Do(() => Device.Tap("linearLayoutCategory"));
            s = AppScreen.Do(() => Device.Select("spinnerCategory", "Gas"));
            Assert.Contains(ThisMonth + "=306928 | BarSeries: ", s);
            // Gas totals are shown in MJ rather than kWh.
            Assert.Contains("TextView \"4,560,400 MJ\"", s);
            Assert.Contains("Harbour Tower - Gas by month", s);

            Assert.Contains("toast: Image has been saved to this device", AppScreen.Do(() => Device.Tap("btnSscreenCapture")));
            Assert.Single(AppScreen.Saved("SiteGraph"));
            Device.Offline = true;
            // Offline, the site chart's unit picker answers with its own toast.
            Assert.Contains("toast: No internet connection.", AppScreen.Do(() => Device.Tap("linearLayoutUnit")));
            Device.Offline = false;
        }

        [Fact]
        public void GaugeAndChartsShowNoDataWhenTheServerHasNone()
        {
            string s = AppScreen.LogIn("alerts", "Alerts@1234");
            // User "alerts" has no consumption data, so the gauge and portfolio chart show empty
            // messages and Unit is disabled.
            Assert.Contains("tvsemicirclenodata TextView \"No data available\"", s);
            Assert.Contains("txtPortfolioNoDataAvailable TextView \"No data available\"", s);
            Assert.Contains("txtSelectedCategory TextView \"Category\"", s);
            Assert.Contains("Unit RelativeLayout (disabled)", s);

            s = AppScreen.Do(() => Device.Select("spinnerSitesHome", "1"));
            Assert.Contains("tvsemicirclenodata TextView \"No data available\"", s);
            Assert.Contains("textViewNoData TextView \"No data available\"", s);
            // With no site data, the site chart's screen capture is disabled too.
            Assert.Contains("btnSscreenCapture ImageView (disabled)", s);
        }

        [Fact]
        public void SiteChartShowsAUnitWithoutBracketsOrWithoutAName()
        {
            // User "units": Steam Plant's unit is a plain "t"; Air Plant's unit has no name and only this year's readings.
            AppScreen.LogIn("units", "Units@1234");
            string s = AppScreen.Do(() => Device.Select("spinnerSitesHome", "Steam Plant"));
            Assert.Contains("BarSeries: 0=0, Current=5580 | BarSeries: 0=0, Reference=5460", s);
            // Steam Plant's plain "t" is still shown in brackets.
            Assert.Contains("textViewUnitLabel TextView \"(t)\"", s);
            s = AppScreen.Do(() => Device.Select("spinnerSitesHome", "Air Plant"));
            // Air Plant's reference is 0 because it has only this year's readings, and a zero
            // reference is not treated as no data.
            Assert.Contains("BarSeries: 0=0, Current=7800 | BarSeries: 0=0, Reference=0", s);
            Assert.DoesNotContain("textViewNoData TextView \"No data available\"", s);
        }
    }
}
