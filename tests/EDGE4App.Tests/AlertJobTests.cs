/*
 * Drives the eco alerts screens end to end: each test logs in as "alerts" through AppScreen, taps
 * and types through Device, and reads back the printed screen. Server reads and changes the same
 * alert data directly, either to check what the app saved or to change an alert behind the app's
 * back. The collection runs one server for all these tests, so every change stays. Each test
 * therefore works on its own alerts, and Open and Alert find alerts by site and ID rather than by
 * fixed screen positions.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Android.Runtime;
using TorreRa.Models;
using TorreRa.ViewModels;
using Xunit;

namespace EDGE4App.Tests
{
    /// <summary>
    /// The eco alerts list, its actions and its export through the app's screens, only on user "alerts" and its portfolio 9 (sites
    /// Lab East 9901, West 9902, North 9903, Annex 9904 without alerts; alerts 9501-9510) that no other test reads.
    /// </summary>
    [Collection("ApiServer")]
    public class AlertJobTests
    {
        /// <summary>
        /// Called directly rather than through a screen, so assertions see the server's current
        /// state. The value 20 passed to its calls is also the user the app records as
        /// AcknowledgedBy.
        /// </summary>
        private static readonly WidgetViewModel Server = new WidgetViewModel();

        /// <summary>Logs in, opens the site and expands the alert (groups come in the server's order).</summary>
        private static string Open(string site, long id)
        {
            // Finds the alert's group position among the site's unacknowledged alerts, in the
            // server's order, because the expandable list shows only those. This runs before
            // logging in. FindIndex gives -1 if the alert is already acknowledged or not at that
            // site.
            int group = Server.AllAlerts(9, site, 20).Result.Where(a => !a.IsAcknowledged).ToList().FindIndex(a => a.AlertID == id);
            AppScreen.LogIn("alerts", "Alerts@1234");
            // Site rows follow the site numbers from 9901, so "9903" opens row 2; int.Parse throws
            // on a site that is not a number.
            AppScreen.Do(() => Device.Item("Eco_List", int.Parse(site) - 9901));
            return AppScreen.Do(() => Device.Item("Eco_ExpandableList", group));
        }

        /// <summary>
        /// Single fails the test if the site has no such alert or lists it twice. Each call asks
        /// the server again, so it reflects changes made since the last call.
        /// </summary>
        private static EcoAlertsDataModel Alert(string site, long id) => Server.AllAlerts(9, site, 20).Result.Single(a => a.AlertID == id);

        [Fact]
        public void AlertListShowsSitesWithCountsOpensASiteAndReturns()
        {
            string s = AppScreen.LogIn("alerts", "Alerts@1234");
            // The header shows a period starting four days back, formatted in the current culture
            // as the test formats it.
            Assert.Contains("Eco_DefaultName TextView \"Since " + DateTime.Now.AddDays(-4).ToString("dd MMM yy") + "\"", s);
            Assert.Contains("TextViewSiteName TextView \"Lab East\"", s);
            Assert.Contains("TextViewSiteCount TextView \"2\"", s);

            s = AppScreen.Do(() => Device.Item("Eco_List", 0));
            Assert.Contains("Eco_DefaultName TextView \"Lab East\"", s);
            Assert.Contains("Eco_Count TextView \"2\"", s);
            Assert.Contains("textViewSiteName TextView \"Chiller start early\"", s);
            Assert.Contains("textViewSiteName#2 TextView \"Lab base load\"", s);
            s = AppScreen.Do(() => Device.Item("Eco_ExpandableList", 0));
            Assert.Contains("eco_alerts_children_description TextView \"Chiller started at 04:10, before the 05:00 schedule.\"", s);
            Assert.Contains("eco_alerts_children_action_alert Button \"Action Alert\"", s);

            // Tapping the category header leaves one site's alerts and returns to the site list,
            // which is why the expandable list is gone and the third site row shows again.
            s = AppScreen.Do(() => Device.Tap("Eco_CategoryLayout"));
            Assert.Contains("TextViewSiteName#3 TextView \"Lab North\"", s);
            Assert.DoesNotContain("Eco_ExpandableList", s);

            // Lab Annex has no alerts, so the list is replaced by a message and export is
            // disabled.
            s = AppScreen.Do(() => Device.Select("spinnerSitesHome", "Lab Annex"));
            Assert.Contains("Eco_NoAlertTxtView TextView \"No alerts\"", s);
            Assert.Contains("Eco_DownloadIcon ImageView (disabled)", s);

            // Export tapped while a site's alerts load does nothing, and logging out then ends the load quietly.
            Device.Select("spinnerSitesHome", "Lab East");
            // RunUntilHttp stops once the app sends the alerts request, so the site's alerts are
            // still loading when export and logout are tapped.
            Assert.True(Device.RunUntilHttp("EcoAlertsApi"));
            Device.Tap("Eco_DownloadIcon");
            Device.Tap("imgBtnMenu");
            Device.Tap("menuLogout");
            Assert.Contains("url=file:///android_asset/EULA2.html", AppScreen.Do(() => Device.Tap("LOG OUT")));
            // Nothing from the abandoned export may reach the Download folder; Saved also checks
            // that no saved name contains ':'.
            Assert.Empty(AppScreen.Saved("EcoAlerts"));
        }

        [Fact]
        public void ApplyingASuggestedThresholdAcknowledgesTheAlertForTheUser()
        {
            string s = Open("9902", 9503);
            Assert.Contains("eco_alerts_children_suggested_value EditText \"52.0\"", s);
            // Text with a unit is not a number, and the app answers it with the same message as
            // empty input.
            AppScreen.Do(() => Device.Type("eco_alerts_children_suggested_value", "52 kW"));
            s = AppScreen.Do(() => Device.Tap("eco_alerts_children_action_alert"));
            Assert.Contains("error=\"Value can't be empty\"", s);
            AppScreen.Do(() => Device.Type("eco_alerts_children_suggested_value", ""));
            s = AppScreen.Do(() => Device.Tap("eco_alerts_children_action_alert"));
            Assert.Contains("error=\"Value can't be empty\"", s);
            // A refused value must not reach the server, so the alert stays unacknowledged.
            Assert.False(Alert("9902", 9503).IsAcknowledged);

            AppScreen.Do(() => Device.Type("eco_alerts_children_suggested_value", "50"));
            s = AppScreen.Do(() => Device.Tap("eco_alerts_children_action_alert"));
            Assert.Contains("toast: Threshold has been applied and acknowledged.", s);
            // The expected count is read back from the server after applying, so it matches
            // whatever is still unacknowledged at West rather than a fixed number.
            Assert.Contains("Eco_Count TextView \"" + Server.AllAlerts(9, "9902", 20).Result.Count(a => !a.IsAcknowledged) + "\"", s);
            Assert.DoesNotContain("West base load", s);
            EcoAlertsDataModel applied = Alert("9902", 9503);
            Assert.True(applied.IsAcknowledged);
            // Threshold holds the typed 50, not the suggested 52.0, and AcknowledgedBy is the
            // logged-in user's 20.
            Assert.Equal(50, applied.Threshold);
            Assert.Equal(20, applied.AcknowledgedBy);
        }

        [Fact]
        public void ActionAlertKeepsALeftCommentListsItAcknowledgesAndShares()
        {
            Open("9903", 9506);
            string s = AppScreen.Do(() => Device.Tap("eco_alerts_children_action_alert"));
            Assert.Contains("[EcoAlertsPopupActivity \"Lab North - North lighting\"]", s);
            // The popup embeds the consumption graph page; its query values are base64 and are
            // compared here as literal text.
            Assert.Contains("/edge/ConsumptionGraph?SiteRefNo=OTkwMw==&LoginID=MjA=&PortFolioID=OQ==", s);
            AppScreen.Do(() => Device.Type("ackComment", "Lamps left on by cleaners"));
            // Going back with a typed comment stores it as the alert's only history entry without
            // acknowledging, and returns to the three-site list rather than the expanded site.
            s = AppScreen.Do(Device.Back);
            Assert.Contains("Eco_List ListView 3 rows", s);
            Assert.DoesNotContain("Eco_ExpandableList", s);
            Assert.Equal("Lamps left on by cleaners", Assert.Single(Server.GetCommentHistory(9506).Result).Comments);
            Assert.False(Alert("9903", 9506).IsAcknowledged);

            // Reopening logs in again on a fresh device, so the comment shown next can only come
            // from the server.
            Open("9903", 9506);
            AppScreen.Do(() => Device.Tap("eco_alerts_children_action_alert"));
            // Page 1 of the popup's indicator holds the comment history; page 0 goes back to the
            // graph before sharing.
            s = AppScreen.Do(() => Device.Item("indicator", 1));
            Assert.Contains("comment_history_comments TextView \"Lamps left on by cleaners\"", s);
            Assert.Contains("comment_history_commentedBy TextView \"Ali Reyes\"", s);
            AppScreen.Do(() => Device.Item("indicator", 0));
            s = AppScreen.Do(() => Device.Tap("action_edit"));
            string picture = Device.Intents.Last().Split("STREAM=file://")[1];
            Assert.Contains("intent: SEND type=image/*", s);
            Assert.True(new FileInfo(picture).Length > 0);

            // Acknowledging disables the button, so the alert cannot be sent twice from this
            // popup.
            s = AppScreen.Do(() => Device.Tap("alertAcknowledge"));
            Assert.Contains("toast: Alert has been successfully acknowledged.", s);
            Assert.Contains("alertAcknowledge Button (disabled)", s);
            Assert.True(Alert("9903", 9506).IsAcknowledged);
        }

        [Fact]
        public void ChangeAlertThresholdReadsBackChecksAndSavesTheTemporaryThreshold()
        {
            // The current expiry is read first because the dialog must show the server's date,
            // whatever it is.
            AlertThreshold current = Server.GetTemporaryThreshold(9509).Result;
            Open("9903", 9509);
            AppScreen.Do(() => Device.Tap("eco_alerts_children_action_alert"));
            string s = AppScreen.Do(() =>
            {
                Device.Tap("alertContEvent");
                Device.Tap("alertContEvent");
            });
            // Two taps within one settle must open a single dialog. Splitting on the dialog's
            // marker and skipping the text before the first one leaves exactly one piece.
            Assert.Single(s.Split("[AlertDialog \"Change Alert Threshold\"]").Skip(1));
            Assert.Contains("contEventDate EditText \"" + current.ValidTo.Value.ToShortDateString() + "\"", s);
            Assert.Contains("Existing Threshold (kWh)", s);
            Assert.Contains("contEventExistingThreshold EditText \"280.5\"", s);

            AppScreen.Do(() => Device.Type("contEventExistingThreshold", ""));
            Assert.Contains("contEventExistingThreshold EditText  error=\"Value can't be empty\"", AppScreen.Do(() => Device.Tap("btnSave")));
            // "29O" ends with the letter O, so it is not a number; it gets the empty-value error
            // while the typed text stays in the field.
            AppScreen.Do(() => Device.Type("contEventExistingThreshold", "29O"));
            Assert.Contains("contEventExistingThreshold EditText \"29O\" error=\"Value can't be empty\"", AppScreen.Do(() => Device.Tap("btnSave")));
            AppScreen.Do(() => Device.Type("contEventExistingThreshold", "290"));
            Assert.Contains("DatePicker " + current.ValidTo.Value.ToString("yyyy-MM-dd"), AppScreen.Do(() => Device.Tap("contEventDate")));
            // A date of yesterday is refused on save, and the server's threshold stays at 280.5.
            AppScreen.Do(() => Device.Type("DatePicker", DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd")));
            AppScreen.Do(() => Device.Tap("OK"));
            s = AppScreen.Do(() => Device.Tap("btnSave"));
            Assert.Contains("error=\"Please select date greater than yesterday\"", s);
            Assert.Equal(280.5, Server.GetTemporaryThreshold(9509).Result.Threshold);

            // Cancel drops the refused entry. Reopening and entering a date 45 days ahead with
            // 295.25 saves both, closes the dialog and shows no toast.
            AppScreen.Do(() => Device.Tap("btnCancel"));
            AppScreen.Do(() => Device.Tap("alertContEvent"));
            AppScreen.Do(() => Device.Tap("contEventDate"));
            DateTime to = DateTime.Today.AddDays(45);
            AppScreen.Do(() => Device.Type("DatePicker", to.ToString("yyyy-MM-dd")));
            Assert.Contains("contEventDate EditText \"" + to.ToShortDateString() + "\"", AppScreen.Do(() => Device.Tap("OK")));
            AppScreen.Do(() => Device.Type("contEventExistingThreshold", "295.25"));
            s = AppScreen.Do(() => Device.Tap("btnSave"));
            Assert.DoesNotContain("Change Alert Threshold", s);
            Assert.DoesNotContain("toast:", s);
            AlertThreshold saved = Server.GetTemporaryThreshold(9509).Result;
            Assert.Equal(295.25, saved.Threshold);
            // to is midnight of that day, so ValidTo must come back with no time part.
            Assert.Equal(to, saved.ValidTo);
        }

        [Fact]
        public void ThresholdAndAcknowledgementKeepTheirTimesOnAGermanDevice()
        {
            // 9510 (Lab North, the oldest alert) is read by this test only.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // German formats use a comma for decimals and put the day first in dates. While that
            // culture is current, every value here is checked to survive a round trip unchanged.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // A 15:00 time on the expiry makes any loss of the time part visible.
                DateTime to = DateTime.Today.AddDays(20).AddHours(15);
                // Any non-zero result counts as saved; 75.5f is exactly representable, so it
                // compares equal to the double 75.5.
                Assert.NotEqual(0, Server.UpdateTemporaryTheshold(9510, DateTime.Now, to, 75.5f, 20).Result);
                AlertThreshold saved = Server.GetTemporaryThreshold(9510).Result;
                Assert.Equal(to, saved.ValidTo);
                Assert.Equal(75.5, saved.Threshold);
                DateTime at = DateTime.Today.AddHours(14).AddMinutes(5);
                // UpdateAlert returns 1 when it acknowledges; at carries 14:05, so hours and
                // minutes must both survive.
                Assert.Equal(1, Server.UpdateAlert(9510, true, "", 20, at).Result);
                Assert.Equal(at, Alert("9903", 9510).AcknowledgedDate);
                // The graph's cursor is the alert's time, in the form the web page reads.
                string cursor = Alert("9903", 9510).AlertDate.ToString("dd/MM/yyyy hh:mm:00 tt", CultureInfo.InvariantCulture);
                // The expected cursor is the alert time on a 12-hour clock with AM/PM and seconds
                // forced to 00, encoded as base64 of its UTF-8 bytes. The surrounding & characters
                // make it match the whole parameter.
                Assert.Contains("&cursorPosition=" + Convert.ToBase64String(Encoding.UTF8.GetBytes(cursor)) + "&", Server.GetAlertURLForGraph(9510, 301, 20, "9").Result);
            }
            finally
            {
                // Restoring the culture keeps German formats out of later tests in the same
                // process.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ExportSavesThePortfolioOrSiteAlertsShownAsPdf()
        {
            // LogIn starts a fresh device, so the Download folder holds only what this test saves.
            AppScreen.LogIn("alerts", "Alerts@1234");
            string downloads = Path.Combine(Device.Dir, "sdcard", "Download");
            Assert.Contains("toast: Pdf has been saved to MyFiles on this device", AppScreen.Do(() => Device.Tap("Eco_DownloadIcon")));
            string text = AppScreen.PdfText(Assert.Single(Directory.GetFiles(downloads, "EcoAlerts*.pdf")));
            Assert.Contains("Portfolio: Alert Lab Portfolio", text);
            // Every unacknowledged alert of the portfolio (empty site) must appear as its date, in
            // the current culture's 12-hour form, followed by its set-up name.
            Assert.All(Server.AllAlerts(9, "", 20).Result.Where(a => !a.IsAcknowledged), a => Assert.Contains(a.AlertDate.ToString("dd/MM/yy hh:mm tt") + " " + a.SetupName, text));

            AppScreen.Do(() => Device.Select("spinnerSitesHome", "Lab East"));
            // The first PDF is deleted so the second export can be found alone; Single also fails
            // if anything else was saved.
            File.Delete(Directory.GetFiles(downloads).Single());
            Assert.Contains("toast: Pdf has been saved to MyFiles on this device", AppScreen.Do(() => Device.Tap("Eco_DownloadIcon")));
            text = AppScreen.PdfText(Assert.Single(Directory.GetFiles(downloads, "EcoAlerts*.pdf")));
            Assert.Contains("Site: Lab East", text);
            Assert.Contains("Chiller start early Chiller started at 04:10", text);
            Assert.Contains("Lab base load Lab base load 44 kW", text);
            // A site export holds only that site's alerts, so no West alert may appear.
            Assert.DoesNotContain("West", text);
        }

        [Fact]
        public void AlertsChangedOrBrokenOnTheServerAnswerWithAToast()
        {
            // Apply: 9504 acknowledged meanwhile by another user (-99); 9505's alarm set-up is gone (-1).
            Open("9902", 9504);
            // User 1 acknowledges 9504 directly on the server while the app still shows it, so the
            // app's apply meets an alert that is already acknowledged.
            Assert.Equal(1, Server.UpdateAlert(9504, true, "", 1, DateTime.Now).Result);
            string s = AppScreen.Do(() => Device.Tap("eco_alerts_children_action_alert"));
            Assert.Contains("toast: This Alert has been already acknowledged.", s);
            // After the toast the list is reloaded and still shows the site's other alerts.
            Assert.Contains("West night load", s);
            AppScreen.Do(() => Device.Item("Eco_ExpandableList", 0));
            // An alert whose set-up is gone gets a generic error, and 9505 stays unacknowledged.
            Assert.Contains("toast: Unknown Error", AppScreen.Do(() => Device.Tap("eco_alerts_children_action_alert")));
            Assert.False(Alert("9902", 9505).IsAcknowledged);

            // Acknowledge and Change Alert Threshold: 9507 acknowledged meanwhile (-99); 9508's set-up is gone (-1, 0).
            Open("9903", 9507);
            Assert.Contains("North car park", AppScreen.Do(() => Device.Tap("eco_alerts_children_action_alert")));
            // 9507 is acknowledged on the server after the popup is open, so the popup's own
            // Acknowledge comes second.
            Assert.Equal(1, Server.UpdateAlert(9507, true, "", 1, DateTime.Now).Result);
            s = AppScreen.Do(() => Device.Tap("alertAcknowledge"));
            Assert.Contains("toast: This Alert has been already acknowledged.", s);
            Assert.Contains("alertAcknowledge Button (disabled)", s);
            AppScreen.Do(Device.Back);
            AppScreen.Do(() => Device.Item("Eco_List", 2));
            AppScreen.Do(() => Device.Item("Eco_ExpandableList", 0));
            s = AppScreen.Do(() => Device.Tap("eco_alerts_children_action_alert"));
            Assert.Contains("North retired meter", s);
            // A source 3 alert has no graph type of its own: the day graph "D", encoded once.
            Assert.Contains("&graphType=RA==&", s);
            // With the set-up gone, both Acknowledge and the threshold dialog's Save end in a
            // generic toast.
            Assert.Contains("toast: Unknown Error", AppScreen.Do(() => Device.Tap("alertAcknowledge")));
            AppScreen.Do(() => Device.Tap("alertContEvent"));
            s = AppScreen.Do(() => Device.Tap("btnSave"));
            Assert.Contains("toast: Unknown Error", s);
            // Id 0 means the server stored no temporary threshold for 9508.
            Assert.Equal(0, Server.GetTemporaryThreshold(9508).Result.Id);
        }
    }
}
