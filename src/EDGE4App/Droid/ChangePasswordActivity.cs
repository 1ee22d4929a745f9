/*
 * Lets the user set a new password for a login name passed in through intent extras, flagging
 * empty fields with an exclamation icon as they type. On save it checks that both fields are
 * filled, that the new password passes ValidateInput's format check and that the two entries
 * match. It then posts the new password to a web API behind a non-cancelable spinner. The reply is
 * read as a JSON string code: "0" raises a notification and returns to LoginActivity, and "-2"
 * shows a not-changed message.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Content;
using TorreRa.Helpers;
using TorreRa;
using Newtonsoft.Json;

namespace EDGE4App.Droid
{
    [Activity(
   Label = "@string/ChangePasswordScreenHeader",
    ScreenOrientation = Android.Content.PM.ScreenOrientation.SensorLandscape)]
    public class ChangePasswordActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Window features have to be requested before SetContentView adds the layout, so this
            // call comes first.
            this.RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.ChangePassword);
            // When the extra is missing, this fallback text is what the label shows, and the label
            // text later becomes the loginname query value.
            var UserName = Intent.GetStringExtra("LoginName") ?? "Login Name Data not available";
            var lblLoginname = FindViewById<TextView>(Resource.Id.Change_lblUserName);
            // Only displayed; the default password is never sent to the API.
            var password = Intent.GetStringExtra("DefaultPassword") ?? "default password data not available";

            var defaultPwd = FindViewById<TextView>(Resource.Id.Change_DefaultPassword);
            var txtNewPassword = FindViewById<TextView>(Resource.Id.Change_txtNewPWord);
            var txtConfirmPassword = FindViewById<TextView>(Resource.Id.Change_txtConfirmNewPWord);
            // The save control is looked up as a TextView because only its Click event is used.
            var btnSave = FindViewById<TextView>(Resource.Id.Change_btn);
            var lblUserMessage = FindViewById<TextView>(Resource.Id.Change_lblUserMessage);


            lblLoginname.Text = UserName;
            defaultPwd.Text = password;

            // Runs on every edit; a value that is empty or only whitespace pulls focus back here
            // and shows the warning icon, and any other value clears the icon.
            txtNewPassword.TextChanged += (object sender, Android.Text.TextChangedEventArgs e) =>
            {
                if (txtNewPassword.Text.Trim() == "")
                {
                     
                    txtNewPassword.RequestFocus();
                    txtNewPassword.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.exclamation, 0);
                }
                else
                {
                    txtNewPassword.SetCompoundDrawablesWithIntrinsicBounds(0, 0, 0, 0);
                }
            };
            txtConfirmPassword.TextChanged += (object sender, Android.Text.TextChangedEventArgs e) =>
                {
                    if (txtConfirmPassword.Text.Trim() == "")
                    {
                        // Focus moves to the confirm field only when the new-password field
                        // already has text; the warning icon is set either way.
                        if (txtNewPassword.Text.Trim() != "")
                        {
                            txtConfirmPassword.RequestFocus();
                        }

                        txtConfirmPassword.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.exclamation, 0);
                    }
                    else
                    {
                        txtConfirmPassword.SetCompoundDrawablesWithIntrinsicBounds(0, 0, 0, 0);
                    }
                };

            btnSave.Click += async (sender, args) =>
            {

                // Both fields must be non-blank after trimming, or the else branch flags both of
                // them.
                if ((txtNewPassword.Text.Trim() != "") && (txtConfirmPassword.Text.Trim() != ""))
                {
                    // Format and equality are both checked on trimmed text, so "abc1 " and "abc1"
                    // count as a match.
                    if (!ValidateInput.isValidPasswordFormat(txtNewPassword.Text.Trim()))
                    {
                        txtNewPassword.RequestFocus();
                        txtNewPassword.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.exclamation, 0);
                        lblUserMessage.Text = GetText(Resource.String.invalid_pwd);
                    }
                    else if (txtNewPassword.Text.Trim() != txtConfirmPassword.Text.Trim())
                    {
                        lblUserMessage.Text = GetText(Resource.String.newpassword_mismatch);
                        txtConfirmPassword.RequestFocus();
                        txtConfirmPassword.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.exclamation, 0);

                    }
                    else
                    {
                        // Stays empty when the call returns null, so neither outcome branch below
                        // runs.
                        string returnMessage = string.Empty;
                        var progress = new ProgressDialog(this);
                        progress.Indeterminate = true;
                        progress.SetProgressStyle(ProgressDialogStyle.Spinner);
                        progress.SetMessage(GetText(Resource.String.dialog_loading));
                        // Not cancelable, so the dialog stays up until the awaited call finishes
                        // and Hide runs.
                        progress.SetCancelable(false);
                        progress.Show();

                        // The login name is escaped for the query string, so "a b" becomes
                        // "a%20b"; the password goes in the body instead.
                        string requestUrl = string.Format("api/LoginChangeApi?loginname={0}", System.Uri.EscapeDataString(lblLoginname.Text.Trim()));
                        WebApiCall webApiCall = new WebApiCall();
                        var response = await webApiCall.DoApiCallPost(requestUrl, new { newpassword = txtNewPassword.Text.Trim() });
                        if (response != null)
                        {
                            var resultsContent = await response.Content.ReadAsStringAsync();
                            // The body is expected to be a JSON string literal, so a reply of
                            // "\"0\"" deserializes to 0.
                            returnMessage = JsonConvert.DeserializeObject<string>(resultsContent);
                        }
                        else
                        {
                            lblUserMessage.Text = GetText(Resource.String.lblSectorCompare);
                        }
                        progress.Hide();
                        // "0" means the password changed and "-2" that it did not; any other code
                        // leaves the message label as it was.
                        if (returnMessage == "0")
                        {
                            var notification = new Android.App.Notification.Builder(this).SetContentTitle(GetText(Resource.String.ChangePasswordScreenHeader)).SetContentText(GetText(Resource.String.password_changed)).SetDefaults(NotificationDefaults.Sound).SetSmallIcon(Resource.Drawable.ic_launcher).Build();

                            var notificationManager = GetSystemService(Context.NotificationService) as NotificationManager;
                            // Uses notification id 0, so a later notification with the same id
                            // replaces this one.
                            notificationManager.Notify(0, notification);

                            var intent = new Intent(this, typeof(LoginActivity));
                            this.StartActivity(intent);
                            // Finishing removes this screen, so Back from the login screen does
                            // not return here.
                            Finish();
                        }
                        else if (returnMessage == "-2")
                        {
                            lblUserMessage.Text = GetText(Resource.String.pwd_not_changed);
                        }
                    }

                }
                else
                {
                    txtNewPassword.RequestFocus();
                    txtNewPassword.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.exclamation, 0);
                    txtConfirmPassword.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.exclamation, 0);
                }
            };



        }
    }



    internal class CommonWinBL
    {
    }


}
