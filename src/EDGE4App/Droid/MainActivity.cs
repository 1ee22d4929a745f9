/*
 * Decides where the app starts. If no login name is saved in AppPreferences, it shows the bundled
 * EULA page, and its agree button opens LoginActivity. If a name is saved, it posts the saved
 * password to api/LoginApi when the network is up, then routes on the reply much as
 * LoginActivity's sign-in button does. Any unrecognised reply, including the offline and
 * no-response texts, opens LoginActivity with that reply in the LoginErrorMessage extra. This
 * activity only reads credentials and never saves them.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using EDGE4App.Droid.Helpers;
using TorreRa;
using TorreRa.Helpers;
using Newtonsoft.Json;
using System;
using System.Net.Http;

namespace EDGE4App.Droid
{
    
    //Activity for this project will be used to launch EULA page
    [Activity(Label = "@string/app_name", Icon = "@drawable/EptLaunchIcon", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]

    public class MainActivity : Activity
    {

        /// <summary>
        /// OnCreate is an override with a fixed signature, so it is async void. The caller cannot
        /// await it, and the screen shows whatever layout is set while the request runs.
        /// </summary>
        protected override async void OnCreate(Bundle bundle)
        {
            RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);

            base.OnCreate(bundle);
            
            var appprefs = new AppPreferences(Android.App.Application.Context);
            string luserid = appprefs.getKey("XDATA");
            string lpassword = appprefs.getKey("YDATA");

            //if saved details are not found load the EULA page
            if (string.IsNullOrEmpty(luserid))//includes null
            {

                // Set our view from the "EULA" layout resource
                SetContentView(Resource.Layout.EULA2);
                WebView view = FindViewById<WebView> (Resource.Id.webView1);
                view.LoadUrl ("file:///android_asset/EULA2.html");
                var button = FindViewById<Button>(Resource.Id.buttonAgree);

                //This code will register button to launch event when clicked
                button.Click += ButtonAgree_Click;
            }

            //if saved details are found then check account details to detect if the account expired or login retries have exceeded and redirect to the relevant page
            else
            {
                ProgressDialog prg = new ProgressDialog(this);

                prg.Indeterminate = true;
                prg.SetProgressStyle(ProgressDialogStyle.Spinner);
                prg.SetMessage(GetText(Resource.String.naPleaseWait));
                prg.SetCancelable(false);
                prg.Show();

                // The saved name is percent-encoded the same way LoginActivity builds this URL.
                string url = string.Format("api/LoginApi?loginname={0}", Uri.EscapeDataString(luserid));
                WebApiCall api = new WebApiCall();

                string returnMessage = string.Empty;

                
                // When offline the request is skipped. The naDeviceOffline text matches none of
                // the codes below, so the user lands on LoginActivity with that message.
                if (Utils.IsNetworkAvailable)
                {

                    HttpResponseMessage response = await api.DoApiCallPost(url, new { loginpassword = lpassword ?? "" });

                    if (response != null)
                    {
                        string robj = await response.Content.ReadAsStringAsync();
                        // A literal null body becomes an empty string, which keeps the StartsWith
                        // checks from running on null.
                        returnMessage = JsonConvert.DeserializeObject<string>(robj) ?? string.Empty;
                    }
                    else
                    {
                        returnMessage = this.GetText(Resource.String.jsonNullReturnMessage);
                    }
                }
                else
                {
                    returnMessage = GetText(Resource.String.naDeviceOffline);
                }

                prg.Hide();
                
                // Unlike LoginActivity, no branch here calls Finish, so this activity stays under
                // the next screen in the back stack.
                if (returnMessage == this.GetText(Resource.String.BMCRD008))
                {
                    Intent intent = new Intent(this, typeof(HomeActivity));
                    intent.PutExtra("LoginName", luserid);
                    this.StartActivity(intent);

                }
                else if (returnMessage == this.GetText(Resource.String.BMCRD009))
                {
                    Intent intent = new Intent(this, typeof(ChangePasswordActivity));
                    intent.PutExtra("LoginName", luserid);
                    // An empty DefaultPassword is passed here, while LoginActivity passes the
                    // typed password in the same case.
                    intent.PutExtra("DefaultPassword", "");
                    this.StartActivity(intent);

                }
                else if (returnMessage.StartsWith("P15".ToUpper()))
                {
                    //Get notification
                    Notification notification = new Notification.Builder(this)
                            .SetContentTitle(GetText(Resource.String.n_NewMessageHeading))
                            .SetContentText(GetText(Resource.String.n_MessagePass15Continue))
                            .SetDefaults(NotificationDefaults.Sound)
                            .SetSmallIcon(Resource.Drawable.icon)
                            .Build();

                    // show the notification

                    NotificationManager notificationManager = GetSystemService(Context.NotificationService) as NotificationManager;

                    // This uses the same notification id 0 as the other branches and
                    // LoginActivity, so it replaces any earlier notice.
                    notificationManager.Notify(0, notification);
                    
                    Intent intent = new Intent(this, typeof(HomeActivity));
                    intent.PutExtra("LoginName", luserid);
                    this.StartActivity(intent);
                }
                else if (returnMessage.StartsWith("P30".ToUpper()))
                {
                    //Get notification
                    Notification notification = new Notification.Builder(this)
                            .SetContentTitle(GetText(Resource.String.n_NewMessageHeading))
                            .SetContentText(GetText(Resource.String.n_MessagePass30Continue))
                            .SetDefaults(NotificationDefaults.Sound)
                            .SetSmallIcon(Resource.Drawable.icon)
                            .Build();

                    // show the notification

                    NotificationManager notificationManager = GetSystemService(Context.NotificationService) as NotificationManager;

                    notificationManager.Notify(0, notification);
                    
                    Intent intent = new Intent(this, typeof(HomeActivity));
                    intent.PutExtra("LoginName", luserid);
                    this.StartActivity(intent);
                }
                else if (returnMessage.StartsWith("PEXP".ToUpper()))
                {
                    // PEXP passes the DefaultPassword resource text, as LoginActivity does for
                    // this reply.
                    Intent intent = new Intent(this, typeof(ChangePasswordActivity));
                    intent.PutExtra("LoginName", luserid);
                    intent.PutExtra("DefaultPassword", GetText(Resource.String.DefaultPassword));
                    this.StartActivity(intent);
                }
                else
                {
                    // Fallback: the reply goes to the login screen as LoginErrorMessage, and
                    // LoginActivity shows it in its message label.
                    Intent intent = new Intent(this, typeof(LoginActivity));
                    intent.PutExtra("LoginErrorMessage", returnMessage);
                    this.StartActivity(intent);
                }

                prg = null;
            }
        }

        //when the EULA pages is launched select continue brings the user to login page
        void ButtonAgree_Click(object sender, EventArgs args)
        {
            Intent intent = new Intent(this, typeof(LoginActivity));
            this.StartActivity(intent);
            // Finish drops the EULA screen, so Back from the login screen does not show the
            // agreement again.
            Finish();

        }
    }


}
