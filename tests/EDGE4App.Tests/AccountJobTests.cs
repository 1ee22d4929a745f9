/*
 * Drives the app's first-run, sign-in, saved-login, forgot-password and change-password screens
 * through AppScreen and Device, and checks the screen description text each step returns.
 * AppScreen.Start begins a run; passing freshDevice: false keeps what was saved before, as the
 * saved-login checks depend on. AppScreen.Do runs one device action and returns the description of
 * the screen after it, while Device.Type and Device.Tap act on views by id. Saved logins live in
 * AppPreferences under XDATA and YDATA, which the tests both write and read. Each test counts
 * Device.Urls when it starts so that NoPasswordInUrls checks only the requests that test caused.
 */
using System;
using System.Linq;
using Android.Runtime;
using Android.Widget;
using TorreRa.Helpers;
using Xunit;

namespace EDGE4App.Tests
{
    /// <summary>The first-run and account jobs, through the app's screens on the device runtime.</summary>
    [Collection("ApiServer")]
    public class AccountJobTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this is the number of URLs already sent
        /// when that test began; NoPasswordInUrls skips exactly these.
        /// </summary>
        private readonly int sentBefore = Device.Urls.Count;

        [Fact]
        public void FirstRunShowsTheEulaAndAgreeOpensLogin()
        {
            Assert.Contains("url=file:///android_asset/EULA2.html", AppScreen.Start());
            Assert.Contains("[LoginActivity", AppScreen.Do(() => Device.Tap("buttonAgree")));
        }

        [Fact]
        public void SavedLoginSignsInByItselfAndRoutesByTheReply()
        {
            // demo expects no expiry notice, so days is empty; soon15 and soon30 expect the 15-
            // and 30-day notice. For demo the built text reads "expire in  days.", and
            // Equal(false, ...) requires it to be absent.
            foreach (var (name, pwd, days) in new[] { ("demo", "Demo@1234", ""), ("soon15", "Soon15@1234", "15"), ("soon30", "Soon30@1234", "30") })
            {
                AppScreen.LogIn(name, pwd);
                // Restarting with freshDevice: false keeps the login that LogIn saved, so
                // HomeActivity must open with nothing typed.
                string home = AppScreen.Start(freshDevice: false);
                Assert.StartsWith("[HomeActivity", home);
                Assert.Equal(days != "", home.Contains("notification: #0 Password expiry: Your password will expire in " + days + " days."));
            }
            // Logins saved earlier that the server now answers otherwise.
            Assert.Equal("", SavedLoginOpens("newuser", "Welcome1", "[ChangePasswordActivity"));
            // For an expired password the change screen shows the server's message in
            // Change_DefaultPassword, the same field that a typed new-user login fills with the
            // default password.
            Assert.Equal("Your password has expired. Please change your password.", SavedLoginOpens("expired", "Expired@1234", "[ChangePasswordActivity"));
            // A locked account stays on the login screen, with the message in lblIsRegistered.
            Assert.Equal("Your account is locked. Please contact your administrator.", SavedLoginOpens("locked", "Locked@1234", "[LoginActivity"));
            // With the device offline, starting MainActivity again shows the offline notice in
            // lblIsRegistered.
            Device.Offline = true;
            Assert.Contains("lblIsRegistered TextView \"Your device is offline.", AppScreen.Do(() => Device.StartActivity("MainActivity")));
            NoPasswordInUrls();
        }

        [Fact]
        public void LogInChecksTheFieldsThenRoutesByTheReply()
        {
            AppScreen.Start();
            AppScreen.Do(() => Device.Tap("buttonAgree"));
            string s = AppScreen.Do(() => Device.Tap("buttonLogin"));
            // Tapping Login with both fields empty leaves them empty (nothing between "EditText"
            // and the drawable) and gives each the login_c_c drawable.
            Assert.Contains("txtLoginName EditText  @drawable/login_c_c", s);
            Assert.Contains("txtPassword EditText  @drawable/login_c_c", s);
            Device.Type("txtLoginName", "demo");
            s = AppScreen.Do(() => Device.Tap("buttonLogin"));
            // With only a name typed, the name is kept and lblIsRegistered stays empty: the
            // newline straight after "TextView" shows it has no text.
            Assert.Contains("txtLoginName EditText \"demo\"\n", s);
            Assert.Contains("lblIsRegistered TextView\n", s);
            Device.Type("txtPassword", "wrong");
            Assert.Contains("lblIsRegistered TextView \"Invalid login name or password.\"", AppScreen.Do(() => Device.Tap("buttonLogin")));
            Device.Type("txtLoginName", "newuser");
            Device.Type("txtPassword", "Welcome1");
            // A login with a default password opens the change screen showing that password, and
            // saves nothing under XDATA.
            Assert.Contains("Change_DefaultPassword TextView \"Welcome1\"", AppScreen.Do(() => Device.Tap("buttonLogin")));
            Assert.Equal("", Saved("XDATA"));
            // A normal login reaches Home and saves the name and password under XDATA and YDATA.
            Assert.StartsWith("[HomeActivity", AppScreen.LogIn("demo", "Demo@1234"));
            Assert.Equal("demo Demo@1234", Saved("XDATA") + " " + Saved("YDATA"));
            NoPasswordInUrls();
        }

        [Fact]
        public void ForgotPasswordChecksTheUserThenSendsTheResetLink()
        {
            AppScreen.Start();
            AppScreen.Do(() => Device.Tap("buttonAgree"));
            Assert.Contains("txtLoginName EditText  @drawable/login_c_c", AppScreen.Do(() => Device.Tap("buttonForgotPassword")));
            foreach (var (name, message) in new[] { ("nobody", "The login name is not recognised."), ("locked", "Your account is locked or inactive."), ("expired", "Your password has expired.") })
            {
                Device.Type("txtLoginName", name);
                Assert.Contains("lblIsRegistered TextView \"" + message, AppScreen.Do(() => Device.Tap("buttonForgotPassword")));
            }
            Device.Type("txtLoginName", "demo");
            string url = Environment.GetEnvironmentVariable("EDGE_API_URL");
            // The API address is pointed at port 9 on the loopback address, where the test expects
            // no reply, then restored so that the next tap reaches the test server again.
            Environment.SetEnvironmentVariable("EDGE_API_URL", "http://127.0.0.1:9/");
            Assert.Contains("lblIsRegistered TextView \"No response from the server.", AppScreen.Do(() => Device.Tap("buttonForgotPassword")));
            Environment.SetEnvironmentVariable("EDGE_API_URL", url);
            // With the server back, the lookup shows the user's greeting and e-mail address before
            // the reset is sent.
            string s = AppScreen.Do(() => Device.Tap("buttonForgotPassword"));
            Assert.Contains("txtUserDisplayName TextView \"Hi Dana,\"", s);
            Assert.Contains("txtEmailAddress TextView \"dana.mills@edge.example\"", s);
            s = AppScreen.Do(() => Device.Tap("btnResetPassword"));
            Assert.StartsWith("[LoginActivity", s);
            Assert.Contains("notification: #0 Reset Password: Please check your e-mail for the link", s);
            // A second user, plus, goes through the same lookup and reset and gets the same
            // notice.
            Device.Type("txtLoginName", "plus");
            AppScreen.Do(() => Device.Tap("buttonForgotPassword"));
            Assert.Contains("notification: #0 Reset Password: Please check your e-mail for the link", AppScreen.Do(() => Device.Tap("btnResetPassword")));
        }

        [Fact]
        public void ChangePasswordChecksTheInputThenSetsTheNewPassword()
        {
            Assert.StartsWith("[ChangePasswordActivity", AppScreen.LogIn("changer", "Change1st"));
            // Tapping Change with both fields empty gives each the exclamation drawable.
            string s = AppScreen.Do(() => Device.Tap("Change_btn"));
            Assert.Contains("Change_txtNewPWord EditText  @drawable/exclamation", s);
            Assert.Contains("Change_txtConfirmNewPWord EditText  @drawable/exclamation", s);
            // Each case fails one check: a password too weak for the rules, a confirmation that
            // does not match, or the current password again.
            Assert.Contains("not meet the password rules.", Change("short1", "short1"));
            Assert.Contains("The new password and the confirmation do not match.", Change("Better123", "Better124"));
            Assert.Contains("The password was not changed.", Change("Change1st", "Change1st"));
            // A valid change returns to the login screen with a notice, and the new password then
            // signs in.
            s = Change("Better123", "Better123");
            Assert.StartsWith("[LoginActivity", s);
            Assert.Contains("notification: #0 Change Password: Your password has been changed.", s);
            Assert.StartsWith("[HomeActivity", AppScreen.LogIn("changer", "Better123"));
            NoPasswordInUrls();
        }

        /// <summary>
        /// Starts a fresh device, writes the login straight into preferences, restarts keeping
        /// them, asserts which screen opens and returns the text of that screen's message field.
        /// </summary>
        private static string SavedLoginOpens(string name, string pwd, string screen)
        {
            AppScreen.Start();
            var prefs = new AppPreferences(Android.App.Application.Context);
            prefs.saveKey("XDATA", name);
            prefs.saveKey("YDATA", pwd);
            Assert.StartsWith(screen, AppScreen.Start(freshDevice: false));
            // The login screen reports in lblIsRegistered, the change screen in
            // Change_DefaultPassword.
            return ((TextView)Device.FindView(screen == "[LoginActivity" ? "lblIsRegistered" : "Change_DefaultPassword")).Text;
        }

        private static string Saved(string key) => new AppPreferences(Android.App.Application.Context).getKey(key);

        // No request sent since the test began carries a password in its URL: a password goes in a request's body, where
        // logs of URLs do not keep it.
        private void NoPasswordInUrls()
        {
            // The list is read under its own lock, so that nothing is added to it while it is
            // enumerated.
            lock (Device.Urls)
            {
                // At least one request must have been sent since the test began, or the next check
                // would pass with nothing to check.
                Assert.NotEmpty(Device.Urls.Skip(sentBefore));
                // The match ignores case, so "PASSWORD=" or "Password=" fail the test as well.
                Assert.DoesNotContain(Device.Urls.Skip(sentBefore), u => u.Contains("password=", StringComparison.OrdinalIgnoreCase));
            }
        }

        private static string Change(string newPwd, string confirm)
        {
            Device.Type("Change_txtNewPWord", newPwd);
            Device.Type("Change_txtConfirmNewPWord", confirm);
            return AppScreen.Do(() => Device.Tap("Change_btn"));
        }
    }
}
