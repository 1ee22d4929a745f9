/*
 * Checks the portfolio and site widgets by slicing the screen text between frame markers with
 * Part, then asserting on texts, series, and the files and intents that the widgets' actions
 * produce. Tap picks one of several views sharing an id, either the one inside a given container
 * or the last one. Seen steps the app one HTTP call at a time to catch a state that only shows
 * while loading, such as an indicator that is hidden later. BlockDownloads makes saving fail by
 * putting a file where the Download folder would go, and the tests delete that file before a save
 * that must succeed.
 */
using System;
using System.IO;
using System.Linq;
using Android.Runtime;
using Android.Views;
using Xunit;

namespace EDGE4App.Tests
{
    /// <summary>The portfolio dashboard's widgets (MARS summary, savings donut, weather, case study, leaderboard) and the site generation and eco track widgets.</summary>
    [Collection("ApiServer")]
    public class WidgetJobTests
    {
        /// <summary>
        /// Logs in as demo and, when a site is given, returns the screen after picking it.
        /// </summary>
        private static string Home(string site = null)
        {
            string s = AppScreen.LogIn("demo", "Demo@1234");
            return site == null ? s : AppScreen.Do(() => Device.Select("spinnerSitesHome", site));
        }

        // The part of the screen from the first line holding `from` up to `to` (or the end).
        private static string Part(string s, string from, string to)
        {
            // The search for `to` starts at i + 1, so a match at `from`'s own position is skipped.
            // For example, "x frameWidget1 a frameWidget2 b" cut from "frameWidget1 " to
            // "frameWidget2 " gives "frameWidget1 a ".
            int i = s.IndexOf(from), j = s.IndexOf(to, i + 1);
            return s.Substring(i, (j < 0 ? s.Length : j) - i);
        }

        /// <summary>
        /// Requires exactly one saved file with this prefix, because Single throws on none or on
        /// several.
        /// </summary>
        private static string Saved(string prefix) => AppScreen.Saved(prefix).Single();

        // Taps the view named `id` that lies inside the view named `inside`, or the last one of that name, then does `then`.
        private static string Tap(string id, string inside = null, Action then = null)
        {
            // Views are numbered from 1 among those sharing the id.
            int n = 1;
            var box = inside == null ? null : Device.FindView(inside);
            // The loop stops on the first match. Without a container, that is the view whose next
            // number n + 1 does not exist, which is the last one. With a container, it is the
            // first view that Within places inside it. For example, three ImageViews and no
            // container give n = 3.
            for (; Device.FindView(id, n) is View v && (box == null ? Device.FindView(id, n + 1) != null : !Within(v, box)); n++)
            {
            }
            // `then` runs inside the same Do, so its effects show in the returned screen.
            return AppScreen.Do(() => { Device.Tap(id, n); then?.Invoke(); });
        }

        /// <summary>
        /// Walks up the Parent links and returns true when v or any ancestor is the box.
        /// </summary>
        private static bool Within(View v, View box) => v == box || v.Parent is View p && Within(p, box);

        // Puts a file where the device's Download folder goes, so that nothing can be saved there until it is deleted.
        private static string BlockDownloads()
        {
            // Creates the sdcard directory under the device's folder, then names the file exactly
            // where the Download folder would go.
            string sdcard = Directory.CreateDirectory(Path.Combine(Device.Dir, "sdcard")).FullName, blocked = Path.Combine(sdcard, "Download");
            File.WriteAllText(blocked, "");
            return blocked;
        }

        // Runs the app one HTTP call at a time, as the screen is while it loads, until `seen` holds for the screen; false if it settles first.
        private static bool Seen(Func<string, bool> seen)
        {
            // On each pass, fails on any error line and returns as soon as `seen` holds. Otherwise
            // it sleeps 2 ms and runs to the next HTTP call, and it returns false once
            // RunUntilHttp reports that none is left.
            do
            {
                string s = Device.Screen();
                Assert.DoesNotContain("error:", s);
                if (seen(s))
                {
                    return true;
                }
                System.Threading.Thread.Sleep(2);
            }
            while (Device.RunUntilHttp());
            return false;
        }

        [Fact]
        public void MarsSummaryShowsTheMonthsItemsAndExportsThePortfolioTable()
        {
            // frameWidget1 up to frameWidget2 holds the MARS summary.
            string s = Part(Home(), "frameWidget1 ", "frameWidget2 ");
            Assert.Contains("\"$26,500\"", s);
            Assert.Contains("\"$35,500\"", s);
            // The labels show 25 and 15 items out of 40, that is 62.5% and 37.5%, as 62% and 38%.
            Assert.Contains("PieSeries: RALRORO (62%)=25, Client (38%)=15", s);
            Assert.Contains("TextView \"Dockside Centre\"", Part(AppScreen.Do(() => Device.Tap("Image_exportMARSSummary")), "[PopupWindow]", "\n>"));
            // With no container given, this taps the last ImageView, which is the popup's download
            // button.
            Assert.Contains("toast: Pdf has been saved to MyFiles on this device", Tap("ImageView"));
            string pdf = AppScreen.PdfText(Saved("MARSSummary"));
            Assert.Contains("Harbour Tower", pdf);
            Assert.Contains("Quay Plaza", pdf);
        }

        [Fact]
        public void MarsSummaryOfASiteListsItsOpenItemsInThePopupAndThePdf()
        {
            Assert.Contains("\"$3,100\"", Part(Home("Quay Plaza"), "Image_exportMARSSummary", "\n>"));
            Assert.Contains("popup_mars_wid_item_desc TextView \"Cooling tower bleed valve leak\"", AppScreen.Do(() => Device.Tap("Image_exportMARSSummary")));
            Tap("ImageView");
            Assert.Contains("Cooling tower bleed valve leak", AppScreen.PdfText(Saved("MARSSummary")));

            // Five months back the AHU item (closed four months ago) was open and the leak not yet issued.
            AppScreen.Do(() => Device.Tap("imgBtnMenu"));
            AppScreen.Do(() => Device.Tap("menuMonthPicker"));
            // Year index 5 stands for the current year, and the month list is zero-based. Five
            // months back can fall in the year before, which lowers the year index by one.
            DateTime then = DateTime.Now.AddMonths(-5);
            Device.Select("yearSpinner", (5 - DateTime.Now.Year + then.Year).ToString());
            Device.Select("monthSpinner", (then.Month - 1).ToString());
            AppScreen.Do(() => Device.Tap("btnSave"));
            string s = AppScreen.Do(() => Device.Tap("Image_exportMARSSummary"));
            // Keeps only the newest popup, because the earlier one may still be in the screen
            // text.
            s = s.Substring(s.LastIndexOf("[PopupWindow]"));
            Assert.Contains("TextView \"AHU 4 economy cycle fault\"", s);
            Assert.DoesNotContain("Cooling tower bleed valve leak", s);
        }

        [Fact]
        public void ChoosingAnotherDonutFiltersWeatherAndMarsAndTheEnlargedDonutIsSaved()
        {
            Home();
            // The strip's indicator shows once the chosen donut is bound, and is hidden only later.
            string s = AppScreen.Do(() => { Device.Tap("Tower & Quay Cost"); Assert.True(Seen(t => Part(t, "frameWidget2 ", "frameWidget3 ").Contains("ivQvbottom")), "the strip's indicator never shows"); });
            string donut = Part(s, "frameWidget2 ", "frameWidget3 ");
            // Once loading has settled, the indicator is gone again.
            Assert.DoesNotContain("ivQvbottom", donut);
            Assert.Contains("text_import_details TextView \"Tower & Quay Cost\\nMAT - ", donut);
            Assert.Contains("DoughnutSeries: Harbour Tower=", donut);
            Assert.DoesNotContain("Dockside Centre=", donut);
            // The MARS total now covers only the donut's sites.
            Assert.Contains("\"$21,800\"", Part(s, "frameWidget1 ", "frameWidget2 "));
            Assert.DoesNotContain("Sydney Airport", Part(s, "frameWidget3 ", "frameWidget4 "));
            string graph = Part(s, "PGraph ", "widgetPortfolioContainer");
            // The chosen donut's sites are ordered first in the portfolio chart.
            Assert.True(graph.IndexOf("\"Quay Plaza\"") < graph.IndexOf("\"Dockside Centre\""), "the donut's sites come first in the portfolio chart");
            // The enlarged donut lists one legend row per site, 2 here.
            Assert.Contains("lv_legend ListView 2 rows", AppScreen.Do(() => Device.Tap("image_view")));
            Assert.Contains("toast: Image has been saved to this device", AppScreen.Do(() => Device.Tap("imageDownload_view")));
            Assert.True(new FileInfo(Saved("SavingsChart")).Length > 0);
        }

        [Fact]
        public void PickingAnotherWeatherStationShowsItAndFiltersMars()
        {
            Home();
            // The swipe hint shows once the station is bound, and is hidden only later.
            string s = AppScreen.Do(() => { Device.Tap("Sydney Airport"); Assert.True(Seen(t => Part(t, "frameWidget3 ", "frameWidget4 ").Contains("swipelefticon")), "the swipe hint never shows"); });
            string weather = Part(s, "frameWidget3 ", "frameWidget4 ");
            Assert.DoesNotContain("swipelefticon", weather);
            Assert.Contains("station_name TextView \"Sydney Airport\"", weather);
            Assert.Contains("TextView \"Sydney Observatory Hill\"", Part(weather, "inner_other_stations", "\n>"));
            string mars = Part(s, "frameWidget1 ", "frameWidget2 ");
            Assert.Contains("\"$4,700\"", mars);
            Assert.DoesNotContain("\"$26,500\"", mars);
        }

        [Fact]
        public void AnotherCaseStudyIsShownAndItsPdfIsSavedAndOpened()
        {
            Assert.Contains("\"LED lighting upgrade\"", Part(Home(), "tblMainCaseStudy", "newscaseStudyImg"));
            // The strip's hint shows once the tapped case study is bound (while a donut is chosen too), and is hidden only later.
            string s = Tap("Quay Plaza", "layoutMoreCaseStudy", () => { Device.Tap("Tower & Quay Cost"); Assert.True(Seen(t => t.Contains("rennerenImg")), "the case study hint never shows"); });
            Assert.DoesNotContain("rennerenImg", s);
            Assert.Contains("\"$ 27,500\"", Part(s, "tblMainCaseStudy", "newscaseStudyImg"));
            Assert.Contains("\"LED lighting upgrade\"", Part(s, "layoutMoreCaseStudy", "frameWidget6 "));
            Assert.Contains("type=application/pdf", AppScreen.Do(() => Device.Tap("newscaseStudyImg")));
            // The case study's PDF is saved under its title, and the intent opens that same file.
            string file = Saved("Quay Plaza Chiller Optimisation");
            Assert.EndsWith("file://" + file + " type=application/pdf", Device.Intents.Last());
            // The saved file must match the test's CaseStudy.pdf byte for byte.
            Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "CaseStudy.pdf")), File.ReadAllBytes(file));
        }

        [Fact]
        public void LeaderboardRanksThePortfolioGraphsSitesAndExportsTheRanking()
        {
            string s = Part(Home(), "frameWidget4 ", "layoutWidget5");
            // By default the rows rank Dockside Centre, then Quay Plaza, then Harbour Tower.
            Assert.True(s.IndexOf("\"Dockside Centre\"") < s.IndexOf("\"Quay Plaza\"") && s.IndexOf("\"Quay Plaza\"") < s.IndexOf("\"Harbour Tower\""));
            Assert.Contains("\"1,180,661\"", s);
            // Splitting on the drawable name followed by a newline counts only full stars, so grey
            // and half stars are left out.
            Assert.Equal(4, Part(s, "tableRowEnergyStarRating", "tableRowWater").Split("@drawable/Star\n").Length - 1);
            Assert.Contains("@drawable/StarGreyHalf", Part(s, "tableRowWaterStarRating", "\n>"));
            // The reduction option re-ranks the rows, putting Harbour Tower ahead of Dockside
            // Centre.
            s = Part(AppScreen.Do(() => Device.Tap("radioReduction")), "frameWidget4 ", "layoutWidget5");
            Assert.Contains("\"Reduction ( % )\"", s);
            Assert.True(s.IndexOf("\"Harbour Tower\"") < s.IndexOf("\"Dockside Centre\""));
            Assert.Contains("popup_lead_item_energy TextView \"8.39\"", AppScreen.Do(() => Device.Tap("imageLeaderBoardExport")));
            string blocked = BlockDownloads();
            s = AppScreen.Do(() => Device.Tap("imagePopupExportDownload"));
            // Saving into the blocked folder shows the file error's message, including the path,
            // and no success toast.
            Assert.Contains("toast: The file '" + blocked + "' already exists.", s);
            Assert.DoesNotContain("Pdf has been saved", s);
            File.Delete(blocked);
            // The popup opened a second time writes the PDF once per download tap.
            AppScreen.Do(Device.Back);
            AppScreen.Do(() => Device.Tap("imageLeaderBoardExport"));
            s = AppScreen.Do(() => Device.Tap("imagePopupExportDownload"));
            // Exactly one toast line must appear for one download tap.
            Assert.Single(s.Split('\n'), l => l.StartsWith("toast: "));
            Assert.Contains("toast: Pdf has been saved to MyFiles on this device", s);
            Assert.Contains("8.39", AppScreen.PdfText(Saved("LeaderBoard")));
        }

        [Fact]
        public void SiteGenerationDrawsTheReportDayAndSavesASnapshot()
        {
            // Dockside Centre's first frame holds the site generation widget.
            string s = Part(Home("Dockside Centre"), "frameWidget1 ", "frameWidget2 ");
            Assert.Contains("lblSiteTitle TextView \"Dockside Rooftop Solar\"", s);
            Assert.Contains("\"Max Load\"", s);
            // The series line, split on comma-space, must hold 24 values.
            Assert.Equal(24, Part(s, "SplineAreaSeries", "\n").Split(", ").Length);
            string blocked = BlockDownloads();
            // The same blocked Download folder makes the snapshot fail first, and it succeeds once
            // the file is deleted.
            Assert.Contains("toast: The file '" + blocked + "' already exists.", AppScreen.Do(() => Device.Tap("imgTopRightIcon")));
            File.Delete(blocked);
            Assert.Contains("toast: Image has been saved to this device", AppScreen.Do(() => Device.Tap("imgTopRightIcon")));
            Assert.True(new FileInfo(Saved("SiteGeneration")).Length > 0);
        }

        [Fact]
        public void EcoTrackDrawsActualAgainstKpiAndOpensItsReport()
        {
            // The slice runs from the eco track title to its first legend view.
            string s = Part(Home("Harbour Tower"), "txtEcoTrackWidgetTitle", "vLegendOne");
            Assert.Contains("\"Tower HVAC Eco Track\"", s);
            Assert.Contains("AreaSeries \"Actual\": ", s);
            Assert.Contains("AreaSeries \"KPI\": ", s);
            Assert.Contains("txtYAxisName TextView \"kWh\"", s);
            Assert.Contains("intent: VIEW http://", AppScreen.Do(() => Device.Tap("imgViewReport")));
            Assert.EndsWith("/edge/reports/ecotrack/1001", Device.Intents.Last());
        }

        [Fact]
        public void ReloadingThePageWhileItLoadsPlacesTheReloadedWidgets()
        {
            Home();
            // The first reload runs only up to its first HTTP call, so the page is left mid-load.
            Device.Tap("imgBtnMenu");
            Device.Tap("menuPortfolioPerformance");
            Assert.True(Device.RunUntilHttp());
            // The second reload starts over the unfinished one, and Drain then runs everything
            // that remains.
            Device.Tap("imgBtnMenu");
            Device.Tap("menuPortfolioPerformance");
            Assert.True(Device.Drain());
            // The page and widgets left while loading record no crash; the reloaded widgets are placed.
            Assert.DoesNotContain(Device.Errors, e => e.Contains("WidgetLayoutFragment") || e.Contains("PortfolioGraphFragment"));
            Assert.Contains("\"$26,500\"", Part(Device.Screen(), "frameWidget1 ", "frameWidget2 "));
        }

        [Fact]
        public void WidgetsWithoutDataShowTheirNoDataTextsAndOfferNoExport()
        {
            // This login's portfolio has no widget data, so each widget shows its empty text and
            // its export or enlarge control is disabled.
            string s = AppScreen.LogIn("blank", "Blank@1234");
            Assert.Contains("synopsisNoDataString TextView \"No data available\"", s);
            Assert.Contains("then_pcsavings_message TextView \"No Data Available\"", s);
            Assert.Contains("image_view ImageView (disabled)", s);
            Assert.Contains("tvNOMessage TextView \"No data available\"", s);
            Assert.Contains("txtNoDataAvailable TextView \"No data available\"", s);
            Assert.Contains("imageLeaderBoardExport ImageView (disabled)", s);
            Assert.Contains("caseStudyWarningMsg TextView \"No case study available\"", s);
            Assert.Contains("newscaseStudyImg ImageView (disabled)", s);
            // With no data, the MARS export opens no popup.
            Assert.DoesNotContain("[PopupWindow]", AppScreen.Do(() => Device.Tap("Image_exportMARSSummary")));
            // The Vacant Lot site's widgets have no data either, and its snapshot icon is
            // disabled.
            s = AppScreen.Do(() => Device.Select("spinnerSitesHome", "Vacant Lot"));
            Assert.Contains("lblNoCommunityDataFound TextView \"No community data found\"", s);
            Assert.Contains("imgTopRightIcon ImageView (disabled)", s);
            Assert.Contains("txtSavingChartNoData TextView \"No data available\"", s);
        }
    }
}
