/*
 * Drives the home screen through the AppScreen and Device helpers. Each test signs in as a fixed
 * test login and asserts on the screen text that each step returns, which holds view ids, view
 * types, texts and spinner items. Some checks reach past the screen: stored preferences through
 * Pref, the server's count of device-detail posts, the application's alert event, and the device's
 * notification, intent and badge state. The class is in the ApiServer collection, so its tests
 * share that collection's server fixture. One test swaps the EDGE_API_URL environment variable and
 * puts the old value back in a finally block, so later tests reach the server again.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Android.Runtime;
using Android.Support.V4.App;
using EDGE4App.Droid;
using TorreRa.Helpers;
using TorreRa.Models;
using TorreRa.Storage;
using Xunit;

namespace EDGE4App.Tests
{
    /// <summary>The home dashboard and its menu, through the app's screens on the device runtime.</summary>
    [Collection("ApiServer")]
    public class HomeJobTests
    {
        // The query of the web links for demo (login 1) on Quay Plaza (site 1002) in portfolio 1, each value Base64-encoded.
        private const string QuayPlazaQuery = "?LoginId=MQ==&pageItem={0}&siteRefNo=MTAwMg==&portfolioId=MQ==&uniqueIdentifier=";

        /// <summary>
        /// Opens the overflow menu with imgBtnMenu, then taps the item. Only the screen after the
        /// item tap is returned, so callers assert on what the choice did and not on the open menu.
        /// </summary>
        private static string Menu(string item)
        {
            AppScreen.Do(() => Device.Tap("imgBtnMenu"));
            return AppScreen.Do(() => Device.Tap(item));
        }

        /// <summary>
        /// Reads a stored key through AppPreferences on the application context. Tests compare the
        /// result with "" to see a cleared key, for example XDATA after logout or after a login
        /// that has no portfolio.
        /// </summary>
        private static string Pref(string key) => new AppPreferences(Android.App.Application.Context).getKey(key);

        // The server answers a device-details post with the number of posts it holds.
        private static int DevicePosts() => new HomeAPI(null).SaveUserLoginDetails(new UserLoginDetailsModel()).GetAwaiter().GetResult();

        /// <summary>
        /// Waits up to 10,000 ms for at least one recorded notification and returns false on
        /// timeout. The count is read under a lock on the list, so the read does not race with
        /// whatever adds to it.
        /// </summary>
        private static bool Notified() => SpinWait.SpinUntil(() => { lock (Device.Notifications) return Device.Notifications.Count > 0; }, 10000);

        /// <summary>
        /// Signals AlertsAutoEvent on the application object, which the tests use to make an alert
        /// poll happen now. The cast requires Device.Application to be a MyApplication.
        /// </summary>
        private static void Poll() => ((MyApplication)Device.Application).AlertsAutoEvent.Set();

        [Fact]
        public void HomeShowsTheUserPortfoliosSitesAndTheChosenPage()
        {
            // Takes the server's count first, because the total carries over between tests and
            // only the difference is checked at the end.
            int posts = DevicePosts();
            string s = AppScreen.LogIn("demo", "Demo@1234");
            Assert.Contains("txtFirstLastNameHome TextView \"Dana Mills\"", s);
            Assert.Contains("spinnerPortfolioHome Spinner \"Harbour Portfolio\" [Harbour Portfolio | Renneren Portfolio]", s);
            Assert.Contains("spinnerSitesHome Spinner \"Portfolio Overview\" [Portfolio Overview | Dockside Centre | Harbour Tower | Quay Plaza]", s);
            Assert.Contains("txtPortfolioTitle TextView \"Portfolio Performance\"", s);
            Assert.Contains("MARS Comments", s);
            // While Portfolio Overview is the chosen site, the page fragment stored under tag "0"
            // must be a BlankFragment.
            Assert.IsType<BlankFragment>(((FragmentActivity)Device.TopActivity).SupportFragmentManager.FindFragmentByTag("0"));
            s = AppScreen.Do(() => Device.Select("spinnerSitesHome", "Quay Plaza"));
            Assert.Contains("Quay Plaza - Electricity by month", s);
            Assert.Contains("siteMenu LinearLayout", s);
            // The second read posts once itself, so posts + 2 means the app posted device details
            // exactly once between the two reads. For example, 5 before gives 7 after.
            Assert.Equal(posts + 2, DevicePosts());
        }

        [Fact]
        public void HomeSendsBackToLoginWithoutPortfolioOrReply()
        {
            // A login with no portfolio stays on the login screen with this message and leaves
            // XDATA empty.
            Assert.Contains("lblIsRegistered TextView \"No portfolio is assigned to this login.\"", AppScreen.LogIn("vacant", "Vacant@1234"));
            Assert.Equal("", Pref("XDATA"));
            string url = Environment.GetEnvironmentVariable("EDGE_API_URL");
            // Points the API at loopback port 9, where no reply is expected. HomeActivity then
            // gets no answer and must return to LoginActivity.
            Environment.SetEnvironmentVariable("EDGE_API_URL", "http://127.0.0.1:9/");
            try
            {
                Assert.Contains("[LoginActivity", AppScreen.Do(() => Device.StartActivity("HomeActivity")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("EDGE_API_URL", url);
            }
        }

        [Fact]
        public void MonthPickerRefusesAFutureMonthAndReloadsThePageForTheChosenOne()
        {
            AppScreen.LogIn("demo", "Demo@1234");
            Assert.Contains("[Dialog \"Select Period\"]", Menu("menuMonthPicker"));
            var now = DateTime.Now;
            // Index now.Month on the zero-based month list is next month. December has no index
            // 12, so the future-month check runs only in the other months.
            if (now.Month < 12)
            {
                Device.Select("monthSpinner", now.Month.ToString());
                Assert.Contains("Future month cannot be selected", AppScreen.Do(() => Device.Tap("btnSave")));
            }
            var last = now.AddMonths(-1);
            // Year index 5 stands for the current year. Last month lies in the same year except in
            // January, which gives 5 - 1 = 4.
            Device.Select("yearSpinner", (5 - now.Year + last.Year).ToString());
            // The month spinner is zero-based, so March is index 2.
            Device.Select("monthSpinner", (last.Month - 1).ToString());
            string s = AppScreen.Do(() => Device.Tap("btnSave"));
            // The two spaces after "As of" are part of the expected text. Formatting with the
            // invariant culture keeps the month abbreviation in English whatever the device
            // culture is.
            Assert.Contains("portfolioSavingsAsofDate TextView \"As of  " + last.ToString("MMM yyyy", CultureInfo.InvariantCulture) + "\"", s);
            Assert.Contains("MAT " + last.ToString("MMM yy", CultureInfo.InvariantCulture) + " vs", s);
            // A "#2" suffix marks a second view with the same id, so the reload must leave only
            // one portfolio graph container.
            Assert.DoesNotContain("graphPortfolioContainer#2", s);
            Assert.DoesNotContain("Select Period", s);
        }

        [Fact]
        public void DraggedWidgetSwapsAndTheOrderComesBackOnTheNextStart()
        {
            string s = AppScreen.LogIn("arranger", "Arrange@1234");
            // With this login's saved layout, MARS Comments comes before SAVINGS BY SITE.
            Assert.True(s.IndexOf("MARS Comments") < s.IndexOf("SAVINGS BY SITE"));
            s = AppScreen.Do(() => Device.Drag("frameWidget1", "frameWidget2"));
            Assert.True(s.IndexOf("SAVINGS BY SITE") < s.IndexOf("MARS Comments"));
            // Restarts the app with false. The user's name shows that the saved login was kept,
            // and the swapped order must come back from what the drag saved.
            s = AppScreen.Start(false);
            Assert.Contains("Ari Lund", s);
            Assert.True(s.IndexOf("SAVINGS BY SITE") < s.IndexOf("MARS Comments"));
        }

        [Fact]
        public void NotificationSwitchIsSavedAndStopsOrStartsThePolling()
        {
            AppScreen.LogIn("demo", "Demo@1234");
            Assert.Contains("switchNotify Switch [x]", Menu("NotificationSettings"));
            AppScreen.Do(() => Device.Tap("switchNotify"));
            // The setting is stored as the strings "True" and "False".
            Assert.Equal("False", Pref("Notification"));
            // With notifications off, a forced poll must add no notification within the 300 ms
            // window.
            Poll();
            Thread.Sleep(300);
            Assert.Empty(Device.Notifications);
            AppScreen.Do(() => Device.Tap("switchNotify"));
            Assert.Equal("True", Pref("Notification"));
            // No Poll call comes before this wait, so turning the switch back on must bring a
            // notification by itself.
            Assert.True(Notified());
            AppScreen.Do(Device.Back);
            // After Back, reopening the settings must show the switch on again.
            Assert.Contains("switchNotify Switch [x]", Menu("NotificationSettings"));
        }

        [Fact]
        public void SettingsShowSchedulesZonesAndKpiFieldsWithTheirLinks()
        {
            AppScreen.LogIn("demo", "Demo@1234");
            AppScreen.Do(() => Device.Select("spinnerSitesHome", "Quay Plaza"));
            string s = Menu("menuSetting");
            Assert.Contains("\"Settings -- Quay Plaza\"", s);
            Assert.Contains("\"Alert Time Schedule\"", s);
            Assert.Contains("\"Zone of Opportunity to Save (Water)\"", s);
            Assert.Contains("\"KPI Data Fields\"", s);
            s = AppScreen.Do(() => Device.Tap("saveNameLayout"));
            Assert.Contains("\"Business Hours\"", s);
            // The \s+ gaps require the from-day, from-time and to-day views to follow one another
            // in this order.
            Assert.Matches("valueListFromDayTextView TextView \"Monday\"\\s+valueListFromDayTimeTextView TextView \"07:00\"\\s+valueListTodayTextView TextView \"Friday\"", s);
            AppScreen.Do(Device.Back);
            // The schedule's link opens the Settings page with its own page item in the shared
            // query. The intent it raises also carries a URL parameter in the same encoding.
            Assert.Contains("edge/Settings" + string.Format(QuayPlazaQuery, "VElNRVNDSEVEVUxF"), AppScreen.Do(() => Device.Tap("settingChildLinkImage")));
            Assert.Contains("&URL=VGltZVNjaGVkdWxlL0luZGV4", Device.Intents.Last());
            // The add link uses a different page item and a different URL parameter.
            Assert.Contains("edge/Settings" + string.Format(QuayPlazaQuery, "S1BJREFUQUZJRUxEUw=="), AppScreen.Do(() => Device.Tap("settingAddLinkImage")));
            Assert.Contains("&URL=S1BJRGF0YUZpZWxkL0luZGV4P2lkPTA=", Device.Intents.Last());
        }

        [Fact]
        public void SiteMenuOpensTheWebPagesWithEncodedParameters()
        {
            AppScreen.LogIn("demo", "Demo@1234");
            Assert.Contains("btnMARSReviewAnResolve Button \"Review MARS Report\"", AppScreen.Do(() => Device.Select("spinnerSitesHome", "Quay Plaza")));
            Assert.Contains("edge/ReviewMARSReport" + string.Format(QuayPlazaQuery, "UmV2aWV3TUFSU1JlcG9ydA=="), AppScreen.Do(() => Device.Tap("btnMARSReviewAnResolve")));
            Assert.Contains("edge/ViewAlerts" + string.Format(QuayPlazaQuery, "Vmlld0FsZXJ0cw=="), AppScreen.Do(() => Device.Tap("btnViewAlert")));
            // Quay Plaza has no alert set-up button, but the site picked below has one.
            Assert.Null(Device.FindView("btnSetUpAlerts"));
            AppScreen.Do(() => Device.Select("spinnerPortfolioHome", "Renneren Portfolio"));
            Assert.Contains("btnMARSReviewAnResolve Button \"Consumption Graph\"", AppScreen.Do(() => Device.Select("spinnerSitesHome", "Renneren North")));
            // On this site the same button reads Consumption Graph and opens a URL with another
            // query shape: lower-case keys and an IsDemo flag, still encoded.
            Assert.Contains("edge/ConsumptionGraph?siterefno=MjAwMQ==&loginid=MQ==&PortFolioId=Mg==&IsDemo=ZmFsc2U=",
                AppScreen.Do(() => Device.Tap("btnMARSReviewAnResolve")));
            Assert.Contains("edge/AlertSetup?LoginId=MQ==&pageItem=QWxlcnRTZXR1cA==&siteRefNo=MjAwMQ==&portfolioId=Mg==&uniqueIdentifier=",
                AppScreen.Do(() => Device.Tap("btnSetUpAlerts")));
        }

        [Fact]
        public void PerformanceMenuReloadsThePageOfTheChosenSite()
        {
            AppScreen.LogIn("demo", "Demo@1234");
            AppScreen.Do(() => Device.Select("spinnerSitesHome", "Quay Plaza"));
            // With a site chosen, Portfolio Performance reloads that site's page, not the
            // overview, and leaves no progress dialog behind.
            string s = Menu("menuPortfolioPerformance");
            Assert.Contains("Quay Plaza - Electricity by month", s);
            Assert.DoesNotContain("graphPortfolioContainer#2", s);
            Assert.DoesNotContain("[ProgressDialog]", s);
        }

        [Fact]
        public void LogOutAsksThenClearsTheSavedLoginAndShowsTheEula()
        {
            AppScreen.LogIn("demo", "Demo@1234");
            Assert.Contains("Do you want to log out?", Menu("menuLogout"));
            // Cancel keeps HomeActivity on top and keeps the saved login name.
            Assert.Contains("[HomeActivity", AppScreen.Do(() => Device.Tap("CANCEL")));
            Assert.Equal("demo", Pref("XDATA"));
            Menu("menuLogout");
            // LOG OUT shows the bundled EULA page and clears both XDATA and YDATA.
            Assert.Contains("url=file:///android_asset/EULA2.html", AppScreen.Do(() => Device.Tap("LOG OUT")));
            Assert.Equal("", Pref("XDATA"));
            Assert.Equal("", Pref("YDATA"));
            // With nothing saved, a restart lands on MainActivity.
            Assert.Contains("[MainActivity", AppScreen.Start(false));
        }

        [Fact]
        public void PollPostsTheAlertCountAndBadgeOnceAUserIsLoggedIn()
        {
            AppScreen.Start();
            // Before anyone has logged in, a forced poll must add no notification.
            Poll();
            Thread.Sleep(300);
            Assert.Empty(Device.Notifications);
            // Accepts the EULA, then types the credentials, without using LogIn.
            AppScreen.Do(() => Device.Tap("buttonAgree"));
            Device.Type("txtLoginName", "demo");
            Device.Type("txtPassword", "Demo@1234");
            AppScreen.Do(() => Device.Tap("buttonLogin"));
            Poll();
            Assert.True(Notified());
            // Captures the alert count from the message text so that the badge can be checked
            // against it.
            var m = Regex.Match(Device.Notifications[0], "Eco Alerts: You have received (\\d+) non-acknowledged alerts\\.");
            Assert.True(m.Success, Device.Notifications[0]);
            // The badge may update after the notification, so this spins for up to 5 s until the
            // badge equals the captured count. A count of 0 fails the check.
            Assert.True(SpinWait.SpinUntil(() => Device.Badge == int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) && Device.Badge > 0, 5000));
        }

        [Fact]
        public void OfflinePickShowsTheNetworkToastAndClosesTheWait()
        {
            AppScreen.LogIn("demo", "Demo@1234");
            // Device.Offline is left true for the rest of this test. Both spinner picks must show
            // the network toast and close the wait dialog.
            Device.Offline = true;
            string s = AppScreen.Do(() => Device.Select("spinnerSitesHome", "Quay Plaza"));
            Assert.Contains("toast: No network connection. Please try again.", s);
            Assert.DoesNotContain("[ProgressDialog]", s);
            s = AppScreen.Do(() => Device.Select("spinnerPortfolioHome", "Renneren Portfolio"));
            Assert.Contains("toast: No network connection. Please try again.", s);
            Assert.DoesNotContain("[ProgressDialog]", s);
        }

        [Fact]
        public void SiteStoredWithSurroundingSpacesOpensItsPageAndTheMenu()
        {
            // This login's site name is stored with spaces around it. Picking it must still load
            // the site page, and the menu must still offer the month picker.
            AppScreen.LogIn("spaced", "Spaced@1234");
            string s = AppScreen.Do(() => Device.Select("spinnerSitesHome", "Spaced Annex"));
            Assert.Contains("siteMenu LinearLayout", s);
            Assert.DoesNotContain("[ProgressDialog]", s);
            Assert.Contains("menuMonthPicker", AppScreen.Do(() => Device.Tap("imgBtnMenu")));
        }

        [Fact]
        public void HelpMenuShowsTheHelpPageAndBackReturnsHome()
        {
            AppScreen.LogIn("demo", "Demo@1234");
            string s = Menu("menuHelp");
            Assert.Contains("[HelpActivity \"Help\"]", s);
            Assert.Contains("helpContent WebView url=file:///android_asset/Help.htm", s);
            // Back from Help must return to HomeActivity.
            Assert.StartsWith("[HomeActivity", AppScreen.Do(Device.Back));
        }
    }
}
