/*
 * Runs the home screen shown after login: it loads the user's portfolios, then the sites of the
 * chosen portfolio, and puts a performance fragment in the page holder for either the whole
 * portfolio or one site. Control moves in a chain. OnCreate calls LoadPortfolios, which fills the
 * portfolio spinner. Selecting a portfolio runs selectedPortfolio and then LoadSites, which fills
 * the site spinner. Selecting a site runs selectedSites, which picks the fragment. The fields
 * portfolioId, siteRefNo, dateOfInterest and IsRenneren hold the current choice, which the
 * fragments, the popup menu and the web links of the buttons all read. When loading fails, two
 * stored preference keys are cleared and the user is sent back to LoginActivity with a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using EDGE4App.Droid.Helpers;
using TorreRa;
using TorreRa.CommonBL;
using TorreRa.Helpers;
using TorreRa.Models;
using TorreRa.ViewModels;
using Newtonsoft.Json;
using Button = Android.Widget.Button;
using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;


namespace EDGE4App.Droid
{
    /// <summary>
    /// The activity is locked to landscape. Its label is the HomeScreenHeader string, although
    /// OnCreate removes the title bar.
    /// </summary>
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Landscape, Label = "@string/HomeScreenHeader")]
    public class HomeActivity : EDGE4App.Droid.BaseActivity
    {
        /// <summary>
        /// The month the screens show, as a "yyyy-MM-01" string. It is handed to every fragment and
        /// to the month picker.
        /// </summary>
        public string dateOfInterest { get; set; }
        /// <summary>
        /// Reference of the selected site, or empty while Portfolio Overview is selected. The alert
        /// and MARS links send it in either case.
        /// </summary>
        public string siteRefNo { get; set; }
        PortfolioHeaderUserDetailsModel newObjPortfolio;
        AccessBasedSiteListModelList newObjSites;
        public Spinner spinnerPortfoliolist;
        public Spinner spinnerSiteList;
        public string Loginname = string.Empty;
        IList<AccessBasedPortfolioListModel> portfoliosList;
        public IList<AccessBasedSiteListModel> sitesList;
        IList<string> sitesListNames;
        TextView txtFirstLastName;
        public string returnMessage = string.Empty;
        public string portfolioName { get; set; }
        usp_Mobile_GetHeaderUserDetails_Result HeaderObj;
        public DateTime date;
        public int loginId;
        /// <summary>
        /// True while the portfolio-wide fragment loaded by LoadSites is on screen, so
        /// selectedSites does not load it a second time. It is cleared whenever a portfolio or a
        /// single site is picked.
        /// </summary>
        public bool IsPorfolioLoded = false;
        public LinearLayout siteMenu;
        /// <summary>
        /// IsFirstTime lets the first spinner selections through even when MyApplication has
        /// neither load flag set, and selectedSites clears it. IsRenneren holds the flag given to
        /// the last fragment loaded; the MARS link format depends on it.
        /// </summary>
        public bool IsFirstTime = false, IsRenneren = false;

        /// <summary>
        /// Id of the portfolio chosen in the spinner. selectedPortfolio finds it by matching the
        /// portfolio name.
        /// </summary>
        public string portfolioId = string.Empty;
        /// <summary>
        /// Trimmed text of the selected site entry, compared against trimmed SiteName values.
        /// </summary>
        private string selectedSite;
        /// <summary>
        /// Shown at the start of each spinner selection. It cannot be cancelled by the user, so
        /// only code closes it.
        /// </summary>
        public ProgressDialog progressDialog; 
      
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                // Setting this makes the first OnResume after creation report the app start.
                m_isAppWentToBg = true;

                RequestWindowFeature(WindowFeatures.NoTitle);
                // Pads the month to two digits: month 3 gives "03", and month 11 stays "11".
                string month = DateTime.Now.Month.ToString().Length == 1 ? "0" + DateTime.Now.Month.ToString() : DateTime.Now.Month.ToString();
                var context = global::Android.App.Application.Context;
                var data = new AppPreferences(context);               
                // Filled only when no value was assigned, so the result is the first day of the
                // current month, for example "<year>-03-01" in March.
                if (string.IsNullOrEmpty(dateOfInterest))
                {
                    dateOfInterest = DateTime.Now.Year + "-" + month + "-01";
                }

                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.NewHome);

                IsFirstTime = true;
                
                // If the intent carries no LoginName, this fallback text is used as the login name
                // in the lookups below.
                Loginname = Intent.GetStringExtra("LoginName") ?? "Login Name Data not available";
                // OnCreate is async void, so this await hands control back to Android. OnStart and
                // OnResume can then run before the login id arrives and before the views below are
                // found and wired. That is why OnResume fetches the id itself while it is still
                // zero.
                await GetLoginId(Loginname);
                var ImgBtnMenu = FindViewById<ImageButton>(Resource.Id.imgBtnMenu);
                spinnerPortfoliolist = FindViewById<Android.Widget.Spinner>(Resource.Id.spinnerPortfolioHome);
                spinnerSiteList = FindViewById<Android.Widget.Spinner>(Resource.Id.spinnerSitesHome);
                txtFirstLastName = FindViewById<TextView>(Resource.Id.txtFirstLastNameHome);
                siteMenu = FindViewById<LinearLayout>(Resource.Id.siteMenu);
                SetSpinnerProperties(spinnerPortfoliolist);

                progressDialog = new ProgressDialog(this, AlertDialog.ThemeTraditional);
                progressDialog.SetMessage("Please wait...");
                progressDialog.SetCancelable(false);
                progressDialog.SetCanceledOnTouchOutside(false);

                var btnMARS = FindViewById<Button>(Resource.Id.btnMARSReviewAnResolve);
                var btnSetUpAlerts = FindViewById<Button>(Resource.Id.btnSetUpAlerts);
                var ViewAlerts = FindViewById<Button>(Resource.Id.btnViewAlert);
                var btnMarsMenu = FindViewById<Button>(Resource.Id.btnMarsMenu);

                btnMARS.Click += btnMARS_Click;
                btnSetUpAlerts.Click += btnSetUpAlerts_Click;
                ViewAlerts.Click += ViewAlerts_Click;

                btnMarsMenu.Click += btnMarsMenu_Click;

                // The popup menu is built only when the network is available; without it a toast
                // is shown instead.
                ImgBtnMenu.Click += delegate 
                {
                    if (Utils.IsNetworkAvailable)
                    {
                        var menu = new PopupMenu(this, ImgBtnMenu);
                        menu.Inflate(Resource.Menu.home_menu);
                        // The Mars item is shown only when a single site is selected and that site
                        // is flagged IsRenneren. For Portfolio Overview, siteRefNo is empty.
                        if (!string.IsNullOrEmpty(siteRefNo))
                        {
                            // The selected site is looked up by its trimmed name. siteRefNo is
                            // non-empty only after selectedSites has matched that name in the same
                            // list.
                            if (sitesList.Where(p => p.SiteName.Trim() == selectedSite).FirstOrDefault().IsRenneren)
                            {
                                menu.Menu.FindItem(Resource.Id.Mars).SetVisible(true);
                            }
                            else
                            {
                                menu.Menu.FindItem(Resource.Id.Mars).SetVisible(false);
                            }
                        }
                        else {
                            menu.Menu.FindItem(Resource.Id.Mars).SetVisible(false);
                        }
                        menu.MenuItemClick += (s1, arg1) =>
                        {

                            // Menu items are told apart by comparing their displayed title with
                            // string resources. The one exception is the notification item, which
                            // is matched by its id.
                            if (arg1.Item.TitleFormatted.ToString() == GetText(Resource.String.logout_confirmation_title))
                            {
                                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                alert.SetTitle(GetText(Resource.String.logout_confirmation_title));
                                alert.SetMessage(GetText(Resource.String.logoutMessage));
                                alert.SetNegativeButton("CANCEL", (senderAlert, args1) => {
                                    menu.Dismiss();
                                });

                                alert.SetPositiveButton("LOG OUT", ((senderAlert, args1) => {
                                    (Application as MyApplication).logout = DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss tt");
                                    data.deleteKey("XDATA");
                                    data.deleteKey("YDATA");
                                    base.OnBackPressed();
                                    Finish();
                                    Intent i = new Intent(this, typeof(MainActivity));
                                    StartActivity(i);


                                }));
                                // The confirmation dialog is shown on the UI thread.
                                RunOnUiThread(() =>
                                {
                                    alert.Show();
                                });
                            }
                            else if (arg1.Item.TitleFormatted.ToString() == GetText(Resource.String.MonthPicker))
                            {
                                // The month picker gets the current portfolio, site, month and
                                // Renneren flag, so it starts from what is on screen.
                                MonthPickerFragment monthPicker = new MonthPickerFragment();
                                monthPicker.portfolioId = portfolioId;
                                monthPicker.dateOfInterest = dateOfInterest;
                                monthPicker.siteRefNo = siteRefNo;
                                monthPicker.IsRenneren = IsRenneren;
                                FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
                                monthPicker.Show(ft, "DD");                              
                                menu.Dismiss();
                            }
                            else if (arg1.Item.TitleFormatted.ToString() == GetText(Resource.String.PortfolioPerformanceHeader))
                            {
                                // The wait dialog is shown before the new fragment loads, unless
                                // it is already up.
                                if (!progressDialog.IsShowing)
                                {
                                    progressDialog.Show();
                                }
                                // A new fragment built from the current portfolio, site, month and
                                // flag, so the current view loads again.
                                PortfolioPerformanceMainFragment objTabViewFragment = new PortfolioPerformanceMainFragment();
                                objTabViewFragment.portfolioId = portfolioId;
                                objTabViewFragment.dateOfInterest = dateOfInterest;
                                objTabViewFragment.siteRefNo = siteRefNo;
                                objTabViewFragment.IsRenneren = IsRenneren;
                                FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
                                // Puts the new fragment in frameLayoutpagesFragholder in place of
                                // whatever was there. The same Detach, Replace, Attach, Commit
                                // steps are used everywhere this class loads a fragment.
                                ft.Detach(objTabViewFragment);
                                ft.Replace(Resource.Id.frameLayoutpagesFragholder, objTabViewFragment);
                                ft.Attach(objTabViewFragment);
                                ft.Commit();
                            }
                            else if (arg1.Item.TitleFormatted.ToString() == GetText(Resource.String.setting))
                            {
                                // The settings dialog is titled with the selected site name and
                                // gets the current portfolio, site and login id.
                                var settingDialog = Helpers.SettingsDialogControl.SettingsDialog(this, $"Settings -- {selectedSite}", portfolioId,siteRefNo,loginId);
                                settingDialog.Show();
                            }
                            else if (arg1.Item.ItemId == Resource.Id.NotificationSettings)
                            {
                                ShowNotificationSettings();
                            }
                            else if (arg1.Item.TitleFormatted.ToString() == GetText(Resource.String.HelpScreenHeader))
                            {
                                StartActivity(new Intent(this, typeof(HelpActivity)));
                            }
                            else
                            {
                                menu.Dismiss();
                            }

                        };
                        menu.Show();

                    }
                    else
                    {
                        Toast.MakeText(this, GetText(Resource.String.networkMessage), ToastLength.Long).Show();
                    }
                };
                // Filling a spinner makes it select its first entry. That runs selectedPortfolio,
                // which leads to LoadSites, and the site spinner's own first selection then runs
                // selectedSites.
                spinnerPortfoliolist.ItemSelected += selectedPortfolio;
                spinnerSiteList.ItemSelected += selectedSites;
                // Not awaited: LoadPortfolios is async void and handles its own errors, so
                // OnCreate returns while the request is still pending.
                LoadPortfolios(Loginname);
            }
            catch (Exception e) { var message = e.Message; }
        }

        /// <summary>
        /// Shows a dialog with one switch. Toggling it stores the Notification preference and at
        /// once starts or stops alert notifications on MyApplication.
        /// </summary>
        private void ShowNotificationSettings()
        {
            var root = new Android.Graphics.Rect();
            Window.DecorView.GetWindowVisibleDisplayFrame(root);
            Context context = Application.Context;
            var data = new AppPreferences(context);
            AlertDialog.Builder mydialog = new AlertDialog.Builder(this, AlertDialog.ThemeHoloLight);
            View v = LayoutInflater.Inflate(Resource.Layout.settings_view, null);
            var CurrentSetting = data.getKey("Notification");
            var switchNotifi = v.FindViewById<Switch>(Resource.Id.switchNotify);
            // With no stored value the switch starts on. A stored value comes from bool.ToString,
            // which writes "True" or "False"; Boolean.Parse reads that back whatever its case.
            switchNotifi.Checked = !string.IsNullOrEmpty(CurrentSetting) ? Boolean.Parse(CurrentSetting) : true; ;
            
            v.FindViewById<TextView>(Resource.Id.txtCaption).Text = "Notification Settings";
            switchNotifi.CheckedChange += (s, e) =>
            {
                // The value is saved before the start or stop call, so the stored setting follows
                // the switch even if that call throws.
                data.saveKey("Notification", e.IsChecked.ToString());
                if (e.IsChecked)
                {
                    var myapp = Application as MyApplication;
                    myapp.StartAlertsNotification();
                   
                }
                else
                {
                    var myapp = Application as MyApplication;
                    myapp.StopAlertsNotification(false);
                }
            };          
            mydialog.SetView(v);
            var theDialog = mydialog.Create();          
            theDialog.Show();
        }
        /// <summary>
        /// Empty override, so the back key does nothing on this screen. Logout leaves the screen
        /// through base.OnBackPressed instead.
        /// </summary>
        public override void OnBackPressed()
        {
        }

        /// <summary>
        /// Copies the date picked in a DatePickerDialog into the date field.
        /// </summary>
        void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            date = e.Date;

        }

        void SetSpinnerProperties(Spinner spinnerPortfoliolist)
        {
            
        }

        /// <summary>
        /// Looks up the numeric login id for a login name through WebApiCall. Any exception is
        /// swallowed.
        /// </summary>
        public async Task<bool> GetLoginId(string Loginname)
        {
            try
            {
                var mymodel = new WebApiCall();
                var obj = (this.Application) as MyApplication;
                // The id is written to both the application object and this activity's field. On
                // an exception both keep their previous values.
                obj.loginId = loginId = await mymodel.GetLoginIDFromLoginName(Loginname);
            }
            catch
            {

            }
            // The result is true in every case. A non-zero loginId is what shows that a lookup
            // worked.
            return true;
        }
        /// <summary>
        /// Fetches the user's header details and portfolio list in one call, shows the user's name
        /// and fills the portfolio spinner. Each failure path clears the two stored keys, opens
        /// LoginActivity with an error message and finishes this screen.
        /// </summary>
        public async void LoadPortfolios(string LoginName)
        {
            try
            {
                // The query uses the Loginname field, which OnCreate also passes in as the
                // argument.
                string URL = "api/PortfolioSiteApi?loginname=" + Loginname;
                var objWebApiCall = new WebApiCall();
                var responseEF = await objWebApiCall.DoApiCall(URL, false);
                if (responseEF != null)
                {
                    var myres = await responseEF.Content.ReadAsStringAsync();
                    newObjPortfolio = JsonConvert.DeserializeObject<PortfolioHeaderUserDetailsModel>(myres);
                }
                else
                {
                    // With no response, newObjPortfolio stays null unless it was set before. In
                    // that case the last branch below replaces this message with
                    // PortfolioNotFoundMessage.
                    returnMessage = GetText(Resource.String.ServiceErrorMessage);
                }
                if (newObjPortfolio != null)
                {
                    // returnMessage carries over from earlier work, so a service error recorded
                    // before this call also sends the user back to login.
                    if (returnMessage != GetText(Resource.String.ServiceErrorMessage))
                    {

                        HeaderObj = newObjPortfolio.HeaderDetails;
                        if (HeaderObj != null)
                        {
                            txtFirstLastName.Text = HeaderObj.FirstLastName;
                        }
                        else
                        {
                            // Missing header data is recorded, but the portfolio list still loads.
                            returnMessage = "Header data not available";
                        }

                        portfoliosList = newObjPortfolio.PortfolioList;
                        if (portfoliosList != null && portfoliosList.Count > 0)
                        {
                            // Names are trimmed and sorted, so "B " and "A" show as A, B.
                            // selectedPortfolio compares against trimmed PortFolioName, so both
                            // sides match.
                            var arrayAdapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerDropDownItem, portfoliosList.Select(p => p.PortFolioName.Trim()).OrderBy(p => p).ToList());
                            arrayAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                            spinnerPortfoliolist.Adapter = arrayAdapter;
                        }
                        else
                        {
                            returnMessage = GetText(Resource.String.PortfolioNotFoundMessage);
                            AppPreferences data1 = new AppPreferences(global::Android.App.Application.Context);
                            data1.deleteKey("XDATA");
                            data1.deleteKey("YDATA");
                            Intent i = new Intent(this, typeof(LoginActivity));
                            i.PutExtra("LoginErrorMessage", returnMessage);
                            StartActivity(i);
                            Finish();
                        }
                    }
                    else
                    {

                        returnMessage = GetText(Resource.String.ServiceErrorMessage);
                        AppPreferences data1 = new AppPreferences(global::Android.App.Application.Context);
                        data1.deleteKey("XDATA");
                        data1.deleteKey("YDATA");
                        Intent i = new Intent(this, typeof(LoginActivity));
                        i.PutExtra("LoginErrorMessage", returnMessage);
                        StartActivity(i);
                        Finish();
                    }
                }
                else
                {
                    returnMessage = GetText(Resource.String.PortfolioNotFoundMessage);
                    AppPreferences data1 = new AppPreferences(global::Android.App.Application.Context);
                    data1.deleteKey("XDATA");
                    data1.deleteKey("YDATA");
                    Intent i = new Intent(this, typeof(LoginActivity));
                    i.PutExtra("LoginErrorMessage", returnMessage);
                    StartActivity(i);
                    Finish();
                }


            }
            catch { }
        }
        /// <summary>
        /// Every failure path here clears the stored keys and returns to login with a message.
        /// An exception closes the progress dialog, lets another portfolio be picked and shows a
        /// toast.
        /// </summary>
        public async void LoadSites(string LoginName, string portfolioId)
        {
            try
            {
                // Sites come from HomeViewModel for the given login name and portfolio id.
                var viewModel = new HomeViewModel();
                newObjSites = await viewModel.GetSites(LoginName, portfolioId);
                if (newObjSites != null)
                {
                    if (returnMessage != GetText(Resource.String.ServiceErrorMessage))
                    {
                        sitesList = newObjSites.SitesList;

                        if (sitesList != null && sitesList.Count > 0)
                        {
                            // The names are trimmed and sorted. With more than one site,
                            // "Portfolio Overview" goes in front: sites "B " and "A" give
                            // [Portfolio Overview, A, B]. With one site the spinner holds only
                            // that site, and no portfolio-wide fragment is loaded here.
                            sitesListNames = sitesList.Select(p => p.SiteName.Trim()).OrderBy(p => p).ToList();
                            if (sitesList.Count > 1)
                            {
                                sitesListNames.Insert(0, "Portfolio Overview");

                                // The portfolio-wide fragment loads at once and IsPorfolioLoded is
                                // set. When the spinner then selects index 0, selectedSites does
                                // not load the fragment again.
                                PortfolioPerformanceMainFragment objTabViewFragment = new PortfolioPerformanceMainFragment();
                                objTabViewFragment.portfolioId = portfolioId;
                                objTabViewFragment.dateOfInterest = dateOfInterest;
                                objTabViewFragment.siteRefNo = string.Empty;
                                // When no single site is chosen, the Renneren flag comes from
                                // IsAllRennerenSite for the whole portfolio.
                                objTabViewFragment.IsRenneren = IsRenneren = newObjSites.IsAllRennerenSite;
                                FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
                                ft.Detach(objTabViewFragment);
                                ft.Replace(Resource.Id.frameLayoutpagesFragholder, objTabViewFragment);
                                ft.Attach(objTabViewFragment);
                                ft.Commit();
                                IsPorfolioLoded = true;
                            }
                            else if (sitesList.Count < 1)
                            {
                                returnMessage = GetText(Resource.String.SiteNotFoundMessage);
                                AppPreferences data1 = new AppPreferences(global::Android.App.Application.Context);
                                data1.deleteKey("XDATA");
                                data1.deleteKey("YDATA");
                                Intent i = new Intent(this, typeof(LoginActivity));
                                i.PutExtra("LoginErrorMessage", returnMessage);
                                StartActivity(i);
                                Finish();
                            }
                            // Setting the adapter leads the spinner to select its first entry,
                            // which runs selectedSites.
                            var arrayAdapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerDropDownItem, sitesListNames);
                            arrayAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                            spinnerSiteList.Adapter = arrayAdapter;
                        }
                        else
                        {
                            returnMessage = GetText(Resource.String.SiteNotFoundMessage);
                            AppPreferences data1 = new AppPreferences(global::Android.App.Application.Context);
                            data1.deleteKey("XDATA");
                            data1.deleteKey("YDATA");
                            Intent i = new Intent(this, typeof(LoginActivity));
                            i.PutExtra("LoginErrorMessage", returnMessage);
                            StartActivity(i);
                            Finish();
                        }
                    }
                    else
                    {
                        returnMessage = GetText(Resource.String.ServiceErrorMessage);
                        AppPreferences data1 = new AppPreferences(global::Android.App.Application.Context);
                        data1.deleteKey("XDATA");
                        data1.deleteKey("YDATA");
                        Intent i = new Intent(this, typeof(LoginActivity));
                        i.PutExtra("LoginErrorMessage", returnMessage);
                        StartActivity(i);
                        Finish();
                    }
                }
                else
                {
                    returnMessage = GetText(Resource.String.SiteNotFoundMessage);
                    AppPreferences data1 = new AppPreferences(global::Android.App.Application.Context);
                    data1.deleteKey("XDATA");
                    data1.deleteKey("YDATA");
                    Intent i = new Intent(this, typeof(LoginActivity));
                    i.PutExtra("LoginErrorMessage", returnMessage);
                    StartActivity(i);
                    Finish();
                }


            }
            catch
            {
                // Only the portfolio spinner is re-enabled here; the site spinner keeps the
                // disabled state that selectedPortfolio gave it.
                progressDialog.Dismiss();
                spinnerPortfoliolist.Enabled = true;
                Toast.MakeText(this, GetText(Resource.String.ServiceErrorMessage), ToastLength.Long).Show();
            }
        }
        /// <summary>
        /// Works only while m_isAppWentToBg is set, which OnCreate does. It sends a record of this
        /// app start with device and app details, then clears the flag, so later resumes skip the
        /// report until the flag is set again.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();

            if (m_isAppWentToBg)
            {
                // The id is fetched here when OnCreate's lookup has not finished yet or has
                // failed.
                if (loginId == 0)
                    await GetLoginId(Loginname);
                var context = global::Android.App.Application.Context;
                var data = new AppPreferences(context);

                PackageInfo packageInfo = PackageManager.GetPackageInfo(PackageName, 0);

                var viewModel = new HomeViewModel();
                // AppStart uses "hh" and "tt", a 12-hour clock with AM/PM, so 2:05 in the
                // afternoon is written "02:05:00 PM" after the date. The same text is kept on
                // MyApplication.
                UserLoginDetailsModel objUserDetail = new UserLoginDetailsModel()
                {
                    LoginId = loginId,
                    AppStart = DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss tt"),
                    ManufacturerDeviceId = Android.OS.Build.Serial,
                    OSTypeId = 1,
                    OSVersion = Android.OS.Build.VERSION.Release,
                    DeviceModel = Android.OS.Build.Model,
                    ManufacturerName = Android.OS.Build.Manufacturer,
                    AppTypeId = 1,
                    AppVersion = packageInfo.VersionName
                };
                (this.Application as MyApplication).AppStart = objUserDetail.AppStart;
                viewModel.SaveUserDetails(objUserDetail);



                // Clearing the flag keeps the next resume from sending the record again.
                m_isAppWentToBg = false;
            }

        }

        protected override void OnStart()
        {
            base.OnStart();
            // s_mainactivityvisible is true only between OnStart and OnPause of this activity.
            s_mainactivityvisible = true;
        }

        protected override void OnPause()
        {
            base.OnPause();
            s_mainactivityvisible = false;
        }

        /// <summary>
        /// Opens the MARS page for the current selection in whatever app handles ActionView for the
        /// URL. The base address is the button's Tag, and with no Tag nothing opens. Each value
        /// goes through CommonBL.Encode.
        /// </summary>
        private void btnMARS_Click(object s, EventArgs e)
        {
            if (Utils.IsNetworkAvailable)
            {
                // A new GUID is made on every tap and sent as uniqueIdentifier.
                string uId = CommonBL.Encode(Convert.ToString(System.Guid.NewGuid()));
                string url = string.Empty;
                var btnMARS = FindViewById<Button>(Resource.Id.btnMARSReviewAnResolve);
                if (btnMARS.Tag != null)
                {
                    // Renneren and non-Renneren sites use different query parameters, and the
                    // parameter names differ in case.
                    if (!IsRenneren)
                    {
                        url = string.Format("{0}LoginId={1}&pageItem={2}&siteRefNo={3}&portfolioId={4}&uniqueIdentifier={5}", btnMARS.Tag.ToString(), CommonBL.Encode(Convert.ToString(loginId)),
                            CommonBL.Encode("ReviewMARSReport"), CommonBL.Encode(siteRefNo), CommonBL.Encode(portfolioId), uId);
                        var uri1 = Android.Net.Uri.Parse(url);
                        var intent1 = new Intent(Intent.ActionView, uri1);
                        this.StartActivity(intent1);
                    }
                    else
                    {    

                        url = string.Format("{0}siterefno={1}&loginid={2}&PortFolioId={3}&IsDemo={4}",
                            btnMARS.Tag.ToString(),
                         CommonBL.Encode(siteRefNo), CommonBL.Encode(Convert.ToString(loginId)), CommonBL.Encode(portfolioId), CommonBL.Encode("false"));
                        var uri = Android.Net.Uri.Parse(url);
                        var intent = new Intent(Intent.ActionView, uri);
                        this.StartActivity(intent);
                    }
                 
                }
            }
            else
            {
                Toast.MakeText(this, GetText(Resource.String.networkMessage), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Selects index 0 of the site spinner. That entry is Portfolio Overview when the portfolio
        /// has several sites, and otherwise its only site.
        /// </summary>
        private void btnMarsMenu_Click(object s, EventArgs e)
        {
            spinnerSiteList.SetSelection(0);
        }

        /// <summary>
        /// Opens the alerts page with the same query layout as the non-Renneren MARS link, with
        /// pageItem "ViewAlerts". siteRefNo is empty while the overview is selected.
        /// </summary>
        private void ViewAlerts_Click(object s, EventArgs e)
        {
            if (Utils.IsNetworkAvailable)
            {
                string uId = CommonBL.Encode(Convert.ToString(System.Guid.NewGuid()));
                string url = string.Empty;
                var ViewAlerts = FindViewById<Button>(Resource.Id.btnViewAlert);
                if (ViewAlerts.Tag != null)
                {
                    url = string.Format("{0}LoginId={1}&pageItem={2}&siteRefNo={3}&portfolioId={4}&uniqueIdentifier={5}", ViewAlerts.Tag.ToString(), CommonBL.Encode(Convert.ToString(loginId)),
                      CommonBL.Encode("ViewAlerts"), CommonBL.Encode(siteRefNo), CommonBL.Encode(portfolioId), uId);
                    var uri = Android.Net.Uri.Parse(url);
                    var intent = new Intent(Intent.ActionView, uri);
                    this.StartActivity(intent);
                }
            }
            else
            {
                Toast.MakeText(this, GetText(Resource.String.networkMessage), ToastLength.Long).Show();
            }
        }


        /// <summary>
        /// Opens the alert setup page with the same query layout, with pageItem "AlertSetup". The
        /// base address comes from the button's Tag.
        /// </summary>
        private void btnSetUpAlerts_Click(object s, EventArgs e)
        {
            if (Utils.IsNetworkAvailable)
            {
                string uId = CommonBL.Encode(Convert.ToString(System.Guid.NewGuid()));
                string url = string.Empty;
                var btnSetUpAlerts = FindViewById<Button>(Resource.Id.btnSetUpAlerts);
                if (btnSetUpAlerts.Tag != null)
                {
                    url = string.Format("{0}LoginId={1}&pageItem={2}&siteRefNo={3}&portfolioId={4}&uniqueIdentifier={5}", btnSetUpAlerts.Tag.ToString(), CommonBL.Encode(Convert.ToString(loginId)),
                     CommonBL.Encode("AlertSetup"), CommonBL.Encode(siteRefNo), CommonBL.Encode(portfolioId), uId);
                    var uri = Android.Net.Uri.Parse(url);
                    var intent = new Intent(Intent.ActionView, uri);
                    this.StartActivity(intent);
                }
            }
            else
            {
                Toast.MakeText(this, GetText(Resource.String.networkMessage), ToastLength.Long).Show();
            }
        }
        /// <summary>
        /// Predicate for the site lookup in selectedSites: it matches the trimmed SiteName against
        /// selectedSite, which is already trimmed.
        /// </summary>
        bool SearchSiteName(AccessBasedSiteListModel p)
        {
            return p.SiteName.Trim() == selectedSite;
        }

        /// <summary>
        /// Runs when a portfolio is chosen. It shows the wait dialog, disables both spinners and
        /// starts LoadSites for that portfolio. Nothing past the dialog happens unless
        /// MyApplication reports a portfolio or site load or this is the first pass. Exceptions are
        /// swallowed, such as a missing name or an empty list.
        /// </summary>
        void selectedPortfolio(object sender, AdapterView.ItemSelectedEventArgs args)
        {
            try
            {
              
                if (!progressDialog.IsShowing)
                {                    
                    progressDialog.Show();
                }
                var myapp = Application as MyApplication;               
                if (myapp.IsPortfolioLoad || myapp.IsSiteLoaded || IsFirstTime)
                {
                    spinnerPortfoliolist.Enabled = false;
                    spinnerSiteList.Enabled = false;
                    
                    if (Utils.IsNetworkAvailable)
                    {
                        if (portfoliosList.Count > 0)
                        {
                            // Cleared so that the overview for the new portfolio is loaded by
                            // LoadSites or by selectedSites.
                            IsPorfolioLoded = false;
                            // Matches trimmed names on both sides, because the spinner holds
                            // trimmed names. If no name matches, FirstOrDefault gives null and the
                            // catch below ends the method.
                            portfolioId = portfoliosList.Where(p => p.PortFolioName.Trim() == spinnerPortfoliolist.SelectedItem.ToString().Trim()).FirstOrDefault().PortFolioId;
                            portfolioName = spinnerPortfoliolist.SelectedItem.ToString();
                            LoadSites(Loginname, portfolioId);
                        }
                        else
                        {
                            returnMessage = GetText(Resource.String.PortfolioNotFoundMessage);
                        }

                    }
                    else
                    {
                        progressDialog.Dismiss();
                        Toast.MakeText(this,GetText(Resource.String.networkMessage),ToastLength.Long).Show();
                    }
                   
                }

            }
            catch { ; }
        }
        /// <summary>
        /// Runs when a site entry is chosen. It sets selectedSite and siteRefNo and then loads
        /// either the overview or the single-site fragment. It also ends the first-time pass.
        /// </summary>
        void selectedSites(object s, AdapterView.ItemSelectedEventArgs e)
        {

            try
            {
                if (!progressDialog.IsShowing)
                {
                    progressDialog.Show();
                }
                var myapp = Application as MyApplication;                
                if (myapp.IsPortfolioLoad || myapp.IsSiteLoaded || IsFirstTime)
                {
                    if (Utils.IsNetworkAvailable)
                    {
                        selectedSite = string.Empty;
                        // An empty entry is treated as Portfolio Overview.
                        if (string.IsNullOrEmpty(spinnerSiteList.SelectedItem.ToString().Trim()))
                        {
                            selectedSite = "Portfolio Overview";
                        }
                        else {
                            selectedSite = spinnerSiteList.SelectedItem.ToString().Trim();
                        }

                        if (selectedSite != "Portfolio Overview")
                        {

                            // The site is looked up by its trimmed name in SearchSiteName, as the
                            // spinner shows it. The Renneren check further down trims both sides.
                            siteRefNo = sitesList.Where(SearchSiteName).FirstOrDefault().SiteRefNo;


                        }
                        else
                        {
                            siteRefNo = string.Empty;
                        }

                        if (selectedSite == "Portfolio Overview")
                        {
                            // Skipped right after LoadSites has loaded the overview, so it is not
                            // replaced a second time. Picking a site clears the flag, so going
                            // back to the overview later loads it again.
                            if (!IsPorfolioLoded)
                            {
                                PortfolioPerformanceMainFragment objTabViewFragment = new PortfolioPerformanceMainFragment();
                                objTabViewFragment.portfolioId = portfolioId;
                                objTabViewFragment.dateOfInterest = dateOfInterest;
                                objTabViewFragment.siteRefNo = string.Empty;
                                // newObjSites is the site list of the current portfolio, stored by
                                // LoadSites.
                                objTabViewFragment.IsRenneren = IsRenneren = newObjSites.IsAllRennerenSite;
                                FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
                                ft.Detach(objTabViewFragment);
                                ft.Replace(Resource.Id.frameLayoutpagesFragholder, objTabViewFragment);
                                ft.Attach(objTabViewFragment);
                                ft.Commit();
                            }
                        }
                        else
                        {
                            // Cleared so that picking Portfolio Overview afterwards loads it
                            // again.
                            IsPorfolioLoded = false;

                            PortfolioPerformanceMainFragment objTabViewFragment = new PortfolioPerformanceMainFragment();
                            objTabViewFragment.portfolioId = portfolioId;
                            objTabViewFragment.dateOfInterest = dateOfInterest;
                            objTabViewFragment.siteRefNo = siteRefNo;
                            // The chosen site's own Renneren flag goes to the fragment. It also
                            // sets which MARS link format btnMARS_Click uses and whether the menu
                            // shows the Mars item.
                            if (sitesList.Where(p => p.SiteName.Trim() == selectedSite.Trim()).FirstOrDefault().IsRenneren)
                            {
                                objTabViewFragment.IsRenneren = IsRenneren = true;
                            }
                            else
                            {
                                objTabViewFragment.IsRenneren = IsRenneren = false;
                            }
                            FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
                            ft.Detach(objTabViewFragment);
                            ft.Replace(Resource.Id.frameLayoutpagesFragholder, objTabViewFragment);
                            ft.Attach(objTabViewFragment);
                            ft.Commit();
                        }
                        // Cleared only after a fragment was handled with the network available.
                        // Without the network it stays set, so the next selection gets through the
                        // check again.
                        IsFirstTime = false;
                    }
                    else
                    {
                        progressDialog.Dismiss();
                        Toast.MakeText(this, GetText(Resource.String.networkMessage), ToastLength.Long).Show();
                    }
                }
            }
            catch { ;}
        }
       
    }
   
}
