/*
 * Lets a user request a password reset. The login name, full name, first name and email arrive as
 * intent extras. The reset button sends them to the login API while a modal spinner is shown. The
 * returned message is compared with known resource texts: the error text shows a generic message,
 * and the success text disables the button, posts a notification and returns to the login screen.
 * Any other text is shown to the user as it is.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content.PM;
using Newtonsoft.Json;
using System.Net.Http;
using TorreRa;

namespace EDGE4App.Droid
{
  [Activity(Label = "@string/ResetPasswordScreenHeader", ScreenOrientation = ScreenOrientation.SensorLandscape)]
  public class ResetPasswordActivity : Activity
  {
    protected override void OnCreate(Bundle savedInstanceState)
    {
      // The window feature must be requested before content is set, so this comes before
      // SetContentView.
      RequestWindowFeature(WindowFeatures.NoTitle);
      base.OnCreate(savedInstanceState);

      SetContentView(Resource.Layout.ResetPasswordScreen);
      // A missing extra falls back to a placeholder sentence, and that sentence is then shown or
      // sent to the API as if it were real data.
      string loginname = Intent.GetStringExtra("loginname") ?? "Login Name Data not available";
      string fullname = Intent.GetStringExtra("Name") ?? "full Name Data not available";
      string firstname = Intent.GetStringExtra("FirstName") ?? "first Name Data not available";
      string emailAddress = Intent.GetStringExtra("Email") ?? "email address data not available";
      string returnMessage = string.Empty;

      // Get our button and Email from the layout resource,
      TextView lblEmailAddress = FindViewById<TextView>(Resource.Id.txtEmailAddress);
      TextView txtFirstName = FindViewById<TextView>(Resource.Id.txtUserDisplayName);
      Button btnReset = FindViewById<Button>(Resource.Id.btnResetPassword);
      TextView lblUserMessage = FindViewById<TextView>(Resource.Id.lblUserMessage);
      lblEmailAddress.Text = emailAddress;
      txtFirstName.Text = "Hi " + firstname + ",";

      btnReset.Click += async (sender, Args) =>
      {
        //Printing ProgressDialog
        Android.App.ProgressDialog progress = new ProgressDialog(this);
        progress.Indeterminate = true;
        progress.SetProgressStyle(ProgressDialogStyle.Spinner);
        progress.SetMessage(GetText(Resource.String.PleaseWait));
        progress.SetCancelable(false);
        progress.Show();
        // Each value is escaped so spaces, ampersands or equals signs in names cannot break the
        // query string.
        string relativeUrl = String.Format("api/LoginApi?loginname={0}&fullname={1}&emailaddress={2}",
            Uri.EscapeDataString(loginname), Uri.EscapeDataString(fullname), Uri.EscapeDataString(emailAddress));
        //Rest Api Call
        WebApiCall webApi = new WebApiCall();
        // A null response is treated as having no connection, and the no-internet message is shown
        // instead of a server reply.
        HttpResponseMessage response = await webApi.DoApiCall(relativeUrl, false);
        if (response != null)
        {
          //Successfull Web Api Call
          var results = await response.Content.ReadAsStringAsync();
          // The body is a JSON-encoded string, so it is deserialized to get the plain message
          // text.
          returnMessage = JsonConvert.DeserializeObject<string>(results);
        }
        else
        {
          returnMessage = GetText(Resource.String.NoInternetAvailable);
        }

        //Dismiss the Progess Dialog
        progress.Hide();
        // The server message must match the resource text exactly for either branch to be taken.
        if (returnMessage == this.GetText(Resource.String.ForgotPasswordErrorMailId))
        {
          lblUserMessage.Text = this.GetText(Resource.String.ExceptionMessage);
        }
        else if (returnMessage == base.GetText(Resource.String.ResetPasswordLinkSend))
        {
          btnReset.Enabled = false; //disable Reset Button
          Notification noti = new Notification.Builder(this)
             .SetContentTitle(GetText(Resource.String.NotificationTitle))
             .SetContentText(base.GetText(Resource.String.ForgotPasswordSuccessMailId))
             .SetDefaults(NotificationDefaults.Sound)
             .SetSmallIcon(Resource.Drawable.NotificationSmallIcon)
             .Build();

          var notificationManager = GetSystemService(Context.NotificationService) as NotificationManager;
          // Notification id 0 is fixed, so a later reset replaces this notification instead of
          // adding a second one.
          notificationManager.Notify(0, noti);

          Intent intent = new Intent(this, typeof(LoginActivity));
          StartActivity(intent);
          // Finishing removes this screen from the back stack, so Back from login does not return
          // here.
          Finish();
        }
        else
        {
          lblUserMessage.Text = returnMessage;
        }
      };
    }
  }
}
