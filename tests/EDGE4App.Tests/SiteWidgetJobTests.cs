/*
 * Checks the site dashboard's widgets by logging in as demo, picking a site, and reading the
 * screen text. The checks look at chart series counts, texts and star drawables, and at the files
 * and intents that each widget's action produces. Saved files are found with AppScreen.Saved by
 * name prefix, and the last entry of Device.Intents holds the address a report button opened. The
 * final test moves the period to one with no data, then checks each widget's empty text and that
 * its actions open nothing and save nothing.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Android.Runtime;
using TorreRa.Helpers;
using Xunit;

namespace EDGE4App.Tests
{
    /// <summary>The site dashboard's widgets (eco eye, star track, site data, utility bars, eco savings, Renneren summary), placed from the server's widget set-up.</summary>
    [Collection("ApiServer")]
    public class SiteWidgetJobTests
    {
        /// <summary>
        /// Logs in afresh on every call and returns the screen after the site is picked.
        /// </summary>
        private static string Site(string site)
        {
            AppScreen.LogIn("demo", "Demo@1234");
            return AppScreen.Do(() => Device.Select("spinnerSitesHome", site));
        }

        /// <summary>
        /// Splitting yields one more piece than there are matches. For example, "a|b|c" split on
        /// "|" gives 3 pieces, so the count is 2.
        /// </summary>
        private static int Count(string s, string part) => s.Split(part).Length - 1;

        [Fact]
        public void EcoEyeDrawsUsageAndTemperatureOfBothDaysAndOpensItsReport()
        {
            string s = Site("Quay Plaza");
            Assert.Contains("tvEcoEyeDefaultName TextView \"QUAY PLAZA ECO EYE\"", s);
            // Takes the rest of the chart's line inside the eco eye layout. Four line series means
            // usage and temperature for each of the two days.
            Assert.Equal(4, Count(Regex.Match(s, "ecalayoutChart LinearLayout\\s+RadCartesianChartView (.*)").Groups[1].Value, "LineSeries"));
            Assert.DoesNotContain("tvNoRecord", s);
            Assert.Contains("intent: VIEW http://", AppScreen.Do(() => Device.Tap("ivREcoEyeWidget")));
            // The report address ends with the site reference of Quay Plaza.
            Assert.EndsWith("/edge/reports/ecoeye/1002", Device.Intents.Last());
        }

        [Fact]
        public void StarTrackDrawsLastAndThisYearsTotalsAgainstThreeTargetsAndOpensItsReport()
        {
            string s = Site("Harbour Tower");
            Assert.Contains("txtInfoHeader TextView \"TOWER ENERGY STAR TRACK\"", s);
            // Picks the single line whose chart's first series begins "1=". Five series means the
            // two yearly totals plus the three targets.
            Assert.Equal(5, Count(s.Split('\n').Single(l => l.Contains("RadCartesianChartView LineSeries: 1=")), "LineSeries"));
            Assert.Contains("txtTarget3 TextView \"Target3\"", s);
            Assert.Contains("intent: VIEW http://", AppScreen.Do(() => Device.Tap("btnDwnld")));
            Assert.EndsWith("/edge/reports/startrack/1001", Device.Intents.Last());
        }

        [Fact]
        public void SiteDataShowsTheYearsAndThePortfoliosNabersRatingAndSavesASnapshot()
        {
            string s = Site("Harbour Tower");
            Assert.Matches("saveNameChildTextView(#\\d+)? TextView \"Electricity \\(kWh\\)\"", s);
            Assert.Contains("siteDataDate1TextView#6 TextView \"24,000\"", s);
            // The site's current rating (energy 5, water 4 stars) comes only when the portfolio is handed on.
            string stars = s.Substring(s.IndexOf("peStar"), s.IndexOf("lvSiteData") - s.IndexOf("peStar"));
            // Counted in the slice from peStar to lvSiteData. The 5 and 4 filled stars make 9, and
            // the blanks fill two rows of six: 1 + 2 = 3.
            Assert.Equal(9, Count(stars, "@drawable/blackstar20"));
            Assert.Equal(3, Count(stars, "@drawable/blankstar20"));
            Assert.Contains("toast: Image has been saved to this device", AppScreen.Do(() => Device.Tap("imgTopRightIcon")));
            // Exactly one saved file may start with SiteData.
            Assert.Single(AppScreen.Saved("SiteData"));
        }

        [Fact]
        public void ElectricityBarsEnlargeAndTheEnlargedChartIsSaved()
        {
            string s = Site("Harbour Tower");
            // The small chart holds two bar series, each with values for Electricity, HVAC and
            // Lighting.
            Assert.Matches("linearLayoutElectricity LinearLayout\\s+RadCartesianChartView BarSeries: Electricity=\\d+, HVAC=\\d+, Lighting=\\d+ \\| BarSeries: Electricity=", s);
            s = AppScreen.Do(() => Device.Tap("imageViewDownloadElectricity"));
            Assert.Contains("[AlertDialog]", s);
            // The enlarged chart in the dialog adds a series named Reference.
            Assert.Contains("BarSeries \"Reference\": Electricity=", s);
            // The dialog's save icon has its own id, imageViewDownload, which differs from the
            // widget's icon.
            Assert.Contains("toast: Image has been saved to this device", AppScreen.Do(() => Device.Tap("imageViewDownload")));
            Assert.Single(AppScreen.Saved("Electricity"));
        }

        [Fact]
        public void WaterAndGasBarsEnlargeAndTheEnlargedChartsAreSaved()
        {
            string s = Site("Harbour Tower");
            Assert.Matches("linearLayoutGraphWater LinearLayout\\s+RadCartesianChartView BarSeries: Water=\\d+ \\| BarSeries: Water=\\d+", s);
            Assert.Matches("linearLayoutGraphGas LinearLayout\\s+RadCartesianChartView BarSeries: Gas=\\d+ \\| BarSeries: Gas=\\d+", s);
            s = AppScreen.Do(() => Device.Tap("ImageViewMaxWidgetGasWater"));
            Assert.Matches("\\[AlertDialog\\][\\s\\S]*linearLayoutGraphWater#2 LinearLayout\\s+RadCartesianChartView BarSeries: Water=[\\s\\S]*linearLayoutGraphGas#2 LinearLayout\\s+RadCartesianChartView BarSeries: Gas=", s);
            // Index 2 taps the second view with this id, the copy inside the dialog.
            Assert.Contains("toast: Image has been saved to this device", AppScreen.Do(() => Device.Tap("ImageViewMaxWidgetGasWater", 2)));
            Assert.Single(AppScreen.Saved("GasWater"));
        }

        [Fact]
        public void EcoSavingsSwitchPeriodAndTabAndExportThePeriodToPdf()
        {
            string s = Site("Quay Plaza");
            Assert.Matches("NumberOfEq(#\\d+)? TextView \"652.9\"", s);
            // sun_down switches the period, which changes the equivalent from 652.9 to 18.1. The
            // choice is stored under EcoTab as "1".
            s = AppScreen.Do(() => Device.Tap("sun_down"));
            Assert.Matches("NumberOfEq(#\\d+)? TextView \"18.1\"", s);
            Assert.Equal("1", new AppPreferences(Android.App.Application.Context).getKey("EcoTab"));
            s = AppScreen.Do(() => Device.Tap("Emissions"));
            Assert.Contains("ecosavings_pager ViewPager page 1 of 3 \"Emissions\"", s);
            Assert.Matches("NumberOfEq(#\\d+)? TextView \"1,435.3\"", s);
            Assert.Contains("toast: Pdf has been saved to MyFiles on this device", AppScreen.Do(() => Device.Tap("downloadpdf")));
            // Exactly one saved file may start with EcoSavings. Its PDF text must show the rows of
            // the period chosen above.
            string text = AppScreen.PdfText(AppScreen.Saved("EcoSavings").Single());
            Assert.Contains("Eco Savings", text);
            Assert.Contains("Site: Quay Plaza", text);
            Assert.Contains("ENERGY 6,166.67 kWh 308.33 kWh 18.1 homes powered for a day", text);
            // A site with energy savings only: no water tab, and the emissions tab shows its no-data text.
            AppScreen.Do(() => Device.Select("spinnerPortfolioHome", "Renneren Portfolio"));
            AppScreen.Do(() => Device.Select("spinnerSitesHome", "Renneren South"));
            s = AppScreen.Do(() => Device.Tap("Emissions"));
            // This site's pager has 2 pages instead of 3.
            Assert.Contains("ecosavings_pager ViewPager page 1 of 2 \"Emissions\"", s);
            Assert.Contains("nodata_msg TextView \"No data available\"", s);
        }

        [Fact]
        public void RennerenSummaryCountsReviewedAndOpenAlertsAndSavesThePicture()
        {
            AppScreen.LogIn("demo", "Demo@1234");
            string s = AppScreen.Do(() => Device.Select("spinnerPortfolioHome", "Renneren Portfolio"));
            // One reviewed alert out of three shows as 33%, and two open alerts show as 67%.
            Assert.Contains("renneren_summary_acknowledge_alert TextView \"Reviewed Alerts\\n(33%)\"", s);
            Assert.Contains("renneren_summary_non_acknowledge_alert TextView \"Open Alerts\\n(67%)\"", s);
            Assert.Contains("renneren_summary_chart_title TextView \"Eco Alerts: 3\"", s);
            Assert.Contains("RadPieChartView PieSeries: Reviewed Alerts=1, Open Alerts=2", s);
            // The savings donut: each site's electricity saved over twelve months against the twelve before.
            Assert.Contains("RadPieChartView DoughnutSeries: Renneren North=52933, Renneren South=41261", s);
            Assert.Contains("toast: Image has been saved to this device", AppScreen.Do(() => Device.Tap("renneren_summary_thumb_chart_sharing_image")));
            // Exactly one saved file may start with RennerenSummary.
            Assert.Single(AppScreen.Saved("RennerenSummary"));
        }

        [Fact]
        public void WithoutDataEachWidgetShowsItsNoDataTextAndItsActionsDoNothing()
        {
            // Opens Harbour Tower, then moves the period to year entry "0" and January, for which
            // this site has no data.
            Site("Harbour Tower");
            AppScreen.Do(() => Device.Tap("imgBtnMenu"));
            AppScreen.Do(() => Device.Tap("menuMonthPicker"));
            AppScreen.Do(() => Device.Select("yearSpinner", "0"));
            AppScreen.Do(() => Device.Select("monthSpinner", "January"));
            string s = AppScreen.Do(() => Device.Tap("btnSave"));
            Assert.Contains("txtInfoContent TextView \"No data available\"", s);
            // With no data, the report button raises no intent.
            Assert.DoesNotContain("intent:", AppScreen.Do(() => Device.Tap("btnDwnld")));
            s = AppScreen.Do(() => Device.Select("spinnerSitesHome", "Quay Plaza"));
            Assert.Contains("tvNoRecord TextView \"No data available\"", s);
            Assert.Contains("lblNoSiteDataFound TextView \"No site data found\"", s);
            // With no site data, the NABERS block is left out entirely.
            Assert.DoesNotContain("llNabers", s);
            Assert.Contains("textViewmessageEL TextView \"No data available\"", s);
            Assert.Contains("textViewNoDataAvailableTop TextView \"No data available\"", s);
            // Each widget action must open no dialog and raise no intent.
            foreach (string id in new[] { "ivREcoEyeWidget", "imgTopRightIcon", "imageViewDownloadElectricity", "ImageViewMaxWidgetGasWater" })
            {
                s = AppScreen.Do(() => Device.Tap(id));
                Assert.DoesNotContain("[AlertDialog]", s);
                Assert.DoesNotContain("intent:", s);
            }
            Assert.Empty(AppScreen.Saved(""));
        }
    }
}
