/*
 * Runs the sign-in screen. It checks that the name and password are not blank, marks an empty
 * field with an icon, and on sign-in posts the password to api/LoginApi, then acts on the message
 * the server returns. On success or a recognised warning prefix it saves the credentials in
 * AppPreferences and opens HomeActivity. MainActivity reads those saved credentials on the next
 * launch to sign in again. Other results lead to ChangePasswordActivity or are shown on screen.
 * The forgot-password button looks up the account on the same endpoint through DoApiCall and opens
 * ResetPasswordActivity only for an active account whose IsExpired is "N".
 */
using System;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using TorreRa;
using TorreRa.Helpers;
using TorreRa.Models;
using Newtonsoft.Json;


namespace EDGE4App.Droid
{
    [Activity(Label = "@string/LoginScreenHeader", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    
    public class LoginActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Window features have to be requested before content is added, so this call comes
            // before SetContentView.
            RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);

            base.OnCreate(savedInstanceState);

            // Set our view from the "Login" layout resource
            SetContentView(Resource.Layout.Login);
            // The login click handler captures this variable, and each sign-in attempt overwrites
            // it.
            string returnMessage = string.Empty;
            
            Button buttonLogin = FindViewById<Button>(Resource.Id.buttonLogin);
            EditText txtLoginName = FindViewById<EditText>(Resource.Id.txtLoginName);
            EditText txtPassword = FindViewById<EditText>(Resource.Id.txtPassword);
            TextView lblUserMessage = FindViewById<TextView>(Resource.Id.lblIsRegistered);
            Button buttonForgotPassword = FindViewById<Button>(Resource.Id.buttonForgotPassword); 
            buttonForgotPassword.PaintFlags = PaintFlags.UnderlineText;
            
            // MainActivity fills this extra with the server's message when a sign-in with saved
            // credentials fails. When the screen is opened any other way the extra is null and the
            // label starts empty.
            lblUserMessage.Text = Intent.GetStringExtra("LoginErrorMessage") ?? "";

            
            txtLoginName.TextChanged += (object sender, Android.Text.TextChangedEventArgs e) =>
            {
                if (txtLoginName.Text.Trim() == "")
                {
                    txtLoginName.RequestFocus();
                    txtLoginName.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.login_c_c, 0);
                }
                else
                {
                    txtLoginName.SetCompoundDrawablesWithIntrinsicBounds(0, 0, 0, 0);
                }
                
            };

            txtPassword.TextChanged += (object sender, Android.Text.TextChangedEventArgs e) =>
            {
                if (txtPassword.Text.Trim() == "")
                {
                    // The password field takes focus only when a name is present, so with both
                    // fields blank the focus stays on the name field.
                    if (txtLoginName.Text.Trim() != "")
                    {
                        txtPassword.RequestFocus();
                    }

                    txtPassword.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.login_c_c, 0);
                }
                else
                {
                    txtPassword.SetCompoundDrawablesWithIntrinsicBounds(0, 0, 0, 0);
                }

            };




            // Forgot-password flow: it needs only a login name and asks the server for the account
            // details before opening the reset screen.
            buttonForgotPassword.Click += async (sender2, Args) =>
             {
                 if (txtLoginName.Text.Trim() == "")
                 {
                     txtLoginName.RequestFocus();
                     txtLoginName.SetCompoundDrawablesWithIntrinsicBounds(0, 0,
                         Resource.Drawable.login_c_c, 0);
                 }
                 else
                 {
                     txtLoginName.SetCompoundDrawablesWithIntrinsicBounds(0, 0, 0, 0);
                     ProgressDialog prg = new ProgressDialog(this);
                     
                     prg.Indeterminate = true;
                     prg.SetProgressStyle(ProgressDialogStyle.Spinner);
                     prg.SetMessage(GetText(Resource.String.naPleaseWait));
                     prg.SetCancelable(false);
                     prg.Show();

                     WebApiCall api = new WebApiCall();

                     // The name is percent-encoded for the query string, so "j smith" is sent as
                     // loginname=j%20smith.
                     string url = string.Format("api/LoginApi?loginname={0}", Uri.EscapeDataString(txtLoginName.Text.Trim()));
                     HttpResponseMessage response2 = await api.DoApiCall(url);

                     // This default object is replaced when a response arrives. The branches below
                     // read it only when response2 is non-null.
                     LoginDetailsModel returnvalue = new LoginDetailsModel();
                     if (response2 != null)
                     {
                         string robj2 = await response2.Content.ReadAsStringAsync();

                         returnvalue = JsonConvert.DeserializeObject<LoginDetailsModel>(robj2);
                     }
                     else
                     {
                         // A null response means the call failed. The label shows the failure
                         // text, and because the check at 113 fails, the screen stays put.
                         lblUserMessage.Text = GetText(Resource.String.jsonNullReturnMessage);
                     }
                     // The spinner is hidden before any branch runs, so the failure path and every
                     // message path dismiss it.
                     prg.Hide();
                    
                     if (response2 != null)
                     {

                         // An EmailAddress of "NA" is treated as an unknown login name and shows
                         // the wrongUserName message.
                         if (returnvalue.EmailAddress != "NA")
                         {
                             if (returnvalue.IsActive)
                             {
                                 // IsExpired is a string flag. Only "N" opens the reset screen,
                                 // and any other value, null included, shows the DefaultPassword
                                 // message.
                                 if (returnvalue.IsExpired == "N")
                                 {
                                     // The reset screen gets the login name, the full name built
                                     // as "First Last", the first name and the email address.
                                     Intent intent = new Intent(this, typeof(ResetPasswordActivity));
                                     intent.PutExtra("loginname", returnvalue.LoginName);
                                     intent.PutExtra("Name", returnvalue.FirstName + " " + returnvalue.LastName);
                                     intent.PutExtra("FirstName", returnvalue.FirstName);
                                     intent.PutExtra("Email", returnvalue.EmailAddress);

                                     StartActivity(intent);
                                 }
                                 else
                                 {
                                     txtLoginName.RequestFocus();
                                     txtLoginName.SetCompoundDrawablesWithIntrinsicBounds(0, 0,
                                    Resource.Drawable.login_c_c, 0);
                                     lblUserMessage.Text = GetText(Resource.String.DefaultPassword);
                                 }

                             }
                             else
                             {
                                 txtLoginName.RequestFocus();
                                 txtLoginName.SetCompoundDrawablesWithIntrinsicBounds(0, 0,
                                Resource.Drawable.login_c_c, 0);
                                 lblUserMessage.Text = GetText(Resource.String.AccountLocked);
                             }
                         }
                         else
                         {
                             txtLoginName.RequestFocus();
                             txtLoginName.SetCompoundDrawablesWithIntrinsicBounds(0, 0,
                            Resource.Drawable.login_c_c, 0);
                             lblUserMessage.Text = GetText(Resource.String.wrongUserName);
                         }
                     }
                     prg = null;
                 }
             };


            // Sign-in flow: it checks the fields, posts the password, and routes on the server's
            // reply string.
            buttonLogin.Click += async (sender, args) =>
            {
                //Register to Event of OnClick

                if (txtLoginName.Text.Trim() == "")
                {

                    txtLoginName.RequestFocus();
                    txtLoginName.SetCompoundDrawablesWithIntrinsicBounds(0, 0,
                        Resource.Drawable.login_c_c, 0);
                }
                else
                {
                    txtLoginName.SetCompoundDrawablesWithIntrinsicBounds(0, 0, 0, 0);
                }

                // This repeats the TextChanged marking, because those handlers run only when text
                // changes. A field that was never touched would otherwise stay unmarked when Login
                // is pressed blank.
                if (txtPassword.Text.Trim() == "")
                {
                    if (txtLoginName.Text.Trim() != "")
                    {
                        txtPassword.RequestFocus();
                    }

                    txtPassword.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.login_c_c, 0);
                }
                else
                {
                    txtPassword.SetCompoundDrawablesWithIntrinsicBounds(0, 0, 0, 0);
                }

                // The request is made only when both trimmed fields are non-empty. Otherwise only
                // the icons above change.
                if (txtLoginName.Text.Trim() != "" && txtPassword.Text.Trim() != "")
                {

                    ProgressDialog prg = new ProgressDialog(this);
                    
                    prg.Indeterminate = true;
                    prg.SetProgressStyle(ProgressDialogStyle.Spinner);
                    prg.SetMessage(GetText(Resource.String.naAuthenticationProgressMessage));
                    prg.SetCancelable(false);
                    prg.Show();

                    string url = string.Format("api/LoginApi?loginname={0}", Uri.EscapeDataString(txtLoginName.Text.Trim()));
                    WebApiCall api = new WebApiCall();


                    // The login name travels in the query string, and the trimmed password goes in
                    // the POST body as the loginpassword property.
                    HttpResponseMessage response = await api.DoApiCallPost(url, new { loginpassword = txtPassword.Text.Trim() });

                    if (response != null)
                    {
                        
                        string robj = await response.Content.ReadAsStringAsync();
                        // The body is parsed as a JSON string. A literal null body becomes an
                        // empty string, so the StartsWith checks below never run on null.
                        returnMessage = JsonConvert.DeserializeObject<string>(robj) ?? string.Empty;

                    }
                    else
                    {
                        returnMessage = GetText(Resource.String.jsonNullReturnMessage);
                    }

                    prg.Hide();
                   
                    // Reply codes are compared with string resources. The exact matches are
                    // checked before the prefix checks, and the first branch that matches wins.
                    if (returnMessage == GetText(Resource.String.BMCRD008))
                    {
                        var appprefs = new AppPreferences(Android.App.Application.Context);
                        // These keys are the ones MainActivity reads at start-up to sign in
                        // without showing this screen.
                        appprefs.saveKey("XDATA", txtLoginName.Text.ToString());
                        appprefs.saveKey("YDATA", txtPassword.Text.ToString());
                        
                        Intent intent = new Intent(this, typeof(HomeActivity));
                        intent.PutExtra("LoginName",txtLoginName.Text.ToString());
                        this.StartActivity(intent);
                        // Finish removes the login screen from the back stack, so Back from
                        // HomeActivity does not return here.
                        Finish();
                    }
                    else if (returnMessage == GetText(Resource.String.BMCRD009))
                    {

                        // This branch passes the password the user typed to the change-password
                        // screen as DefaultPassword.
                        Intent intent = new Intent(this, typeof(ChangePasswordActivity));
                        intent.PutExtra("LoginName", txtLoginName.Text.ToString());
                        intent.PutExtra("DefaultPassword", txtPassword.Text.ToString());
                        this.StartActivity(intent);
                        Finish();
                    }
                    else if (returnMessage.StartsWith("P15".ToUpper()))
                    {
                        var appprefs = new AppPreferences(Android.App.Application.Context);
                        appprefs.saveKey("XDATA", txtLoginName.Text.ToString());
                        appprefs.saveKey("YDATA", txtPassword.Text.ToString());
                        
                        //Get notification
                        Notification notification = new Notification.Builder(this)
                                .SetContentTitle(GetText(Resource.String.n_NewMessageHeading))
                                .SetContentText(GetText(Resource.String.n_MessagePass15Continue))
                                .SetDefaults(NotificationDefaults.Sound)
                                .SetSmallIcon(Resource.Drawable.icon)
                                .Build();

                        // show the notification

                        NotificationManager notificationManager = GetSystemService(Context.NotificationService) as NotificationManager;

                        // Notification id 0 is also used by the P30 branch and by MainActivity, so
                        // a later notice replaces an earlier one still showing.
                        notificationManager.Notify(0, notification);
                        
                        Intent intent = new Intent(this, typeof(HomeActivity));
                        intent.PutExtra("LoginName", txtLoginName.Text.ToString());
                        this.StartActivity(intent);
                        Finish();
                    }
                    else if (returnMessage.StartsWith("P30".ToUpper()))
                    {
                        var appprefs = new AppPreferences(Android.App.Application.Context);
                        appprefs.saveKey("XDATA", txtLoginName.Text.ToString());
                        appprefs.saveKey("YDATA", txtPassword.Text.ToString());
                       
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
                        intent.PutExtra("LoginName", txtLoginName.Text.ToString());
                        this.StartActivity(intent);
                        Finish();
                    }
                    else if (returnMessage.StartsWith("PEXP".ToUpper()))
                    {
                        // Unlike the BMCRD009 branch, this passes the DefaultPassword resource
                        // text instead of the typed password, and it does not save credentials.
                        Intent intent = new Intent(this, typeof(ChangePasswordActivity));
                        intent.PutExtra("LoginName", txtLoginName.Text.Trim());
                        intent.PutExtra("DefaultPassword", GetText(Resource.String.DefaultPassword));
                        this.StartActivity(intent);
                        Finish();
                    }
                    else
                    {
                        txtLoginName.RequestFocus();
                        txtLoginName.Text = "";
                        txtPassword.Text = "";
                        txtLoginName.SetCompoundDrawablesWithIntrinsicBounds(0, 0,
                            Resource.Drawable.login_c_c, 0);

                        txtPassword.SetCompoundDrawablesWithIntrinsicBounds(0, 0,
                            Resource.Drawable.login_c_c, 0);
                           
                        lblUserMessage.Text = returnMessage;
                    }
                    prg = null;
                }
            };
        }
    }
}
