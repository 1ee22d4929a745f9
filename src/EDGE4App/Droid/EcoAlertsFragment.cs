/*
 * Shows a portfolio's unacknowledged alerts, either as one row per site or, when siteRefNo is
 * non-empty, as an expandable list of one site's alerts. OnCreate takes the shared WidgetViewModel
 * from the application. OnCreateView inflates a themed layout, chooses the list control from
 * siteRefNo, starts LoadEcoALerts and wires the header and download icon. LoadEcoALerts filters
 * the fetched alerts, groups them into sites and hands off to LoadData or LoadDataExpand. The
 * Alerts, sites and list fields are shared by loading, item clicks and PDF export, and portfolioId
 * and siteRefNo must be set before the view is created.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using TorreRa.ViewModels;
using EDGE4App.Droid.Helpers;
using TorreRa.Models;
using Java.Util;
using TorreRa.Helpers;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace EDGE4App.Droid
{
    public class EcoAlertsFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Assigned only when the fragment is created with an empty siteRefNo.
        /// </summary>
        private ListView listview;
        public int loginId;
        private WidgetViewModel widgetViewModel;
        /// <summary>
        /// Parsed with int.Parse when alerts load, so it must hold a number.
        /// </summary>
        public string portfolioId { get; set; }
        public string dateOfInterest { get; set; }
        /// <summary>
        /// An empty string selects the all-sites view; null also takes the single-site path because
        /// null != "" holds.
        /// </summary>
        public string siteRefNo { get; set; }

        /// <summary>
        /// One row per site built from Alerts; an item click's position indexes into it.
        /// </summary>
        private List<SitesWiseDataModel> sites;
        public string DefaultName { get; set; }
        public View view;
        /// <summary>
        /// Holds only alerts not marked acknowledged, and stays null until the first load
        /// completes.
        /// </summary>
        private List<EcoAlertsDataModel> Alerts;
        public ExpandableListView listviewExpand;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The cast means the hosting application must be a MyApplication.
            widgetViewModel = ((EDGE4App.Droid.MyApplication)this.Activity.Application).WidgetViewModel;

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            base.OnCreateView(inflater, container, savedInstanceState);
            // The theme wrapper applies the MyListView style to views inflated through
            // localInflater only.
            var context = new Android.Views.ContextThemeWrapper(Activity, Resource.Style.MyListView);
            var localInflater = inflater.CloneInContext(context);

            view = localInflater.Inflate(Resource.Layout.Eco_Alerts, container, false);

            if (this.siteRefNo != "")
            {
                listviewExpand = view.FindViewById<ExpandableListView>(Resource.Id.Eco_ExpandableList);
                if (Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
                {
                    if (FragmentManager.FindFragmentById(Resource.Id.Eco_DateStatusTitle) != null)
                    {
                    }
                }
            }
            else
            {
                listview = view.FindViewById<ListView>(Resource.Id.Eco_List);

                if (Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
                {
                    if (FragmentManager.FindFragmentById(Resource.Id.Eco_DateStatusTitle) != null)
                    {
                    }
                }
                // Item clicks are wired only in the all-sites mode, where rows are sites.
                listview.ItemClick += Listview_ItemClick;
            }
           
            // LoadEcoALerts is async void, so it returns at its first await and the rest of this
            // method runs before data arrives.
            LoadEcoALerts();
            var title = view.FindViewById<LinearLayout>(Resource.Id.Eco_CategoryLayout);
            // Returns from one site's alerts to the site list; the arrow is visible only after a
            // row is opened, and clearing siteRefNo makes a later download export every site.
            title.Click += delegate (object s, System.EventArgs e)
            {
                var btnArrow = view.FindViewById<ImageView>(Resource.Id.Eco_ExpandArrowImage);
                if (btnArrow.IsShown)
                {
                    var expList = view.FindViewById<ExpandableListView>(Resource.Id.Eco_ExpandableList);
                    expList.Visibility = ViewStates.Gone;
                    var list = view.FindViewById<ListView>(Resource.Id.Eco_List);
                    list.Visibility = ViewStates.Visible;
                    view.FindViewById<ImageView>(Resource.Id.Eco_ExpandArrowImage).Visibility = ViewStates.Gone;
                    var textHeading = view.FindViewById<TextView>(Resource.Id.Eco_DefaultName);
                    // The heading shows the date four days before now in "dd MMM yy" form.
                    textHeading.Text = ("Since "+  DateTime.Now.AddDays(-4).ToString("dd MMM yy"));    
                    this.siteRefNo = "";
                    LoadData();
                }
            };
            // Hidden at start, so the header click does nothing until a site row is opened.
            view.FindViewById<ImageView>(Resource.Id.Eco_ExpandArrowImage).Visibility = ViewStates.Gone;

            var imgDownload = view.FindViewById<ImageView>(Resource.Id.Eco_DownloadIcon);
            imgDownload.Click += delegate (object s, System.EventArgs e)
            {
                // Ignores taps while an export is running or before any alerts have loaded.
                if (!IsDownloading && this.Alerts != null)
                {
                    Utils utils = new Utils();
                    var currentApiLevel = Build.VERSION.SdkInt;
                    // Below API 23 no runtime permission is asked for; from API 23 on, the PDF is
                    // written only when the permission helper returns true.
                    if (currentApiLevel < BuildVersionCodes.M)
                    {
                        DownloadPdf(this.siteRefNo);
                    }
                    else
                    {
                        if (utils.CreateSaveBitmapPermissionAsync(Activity))
                        {
                            DownloadPdf(this.siteRefNo);
                        }
                    }
                }
            };
            return view;
        }

        public async void LoadEcoALerts()
        {
            ProgressDialog progressDialog = new ProgressDialog(Activity, Android.App.AlertDialog.ThemeTraditional);
            progressDialog.SetMessage("Please wait...");
            progressDialog.SetCancelable(false);
            progressDialog.SetCanceledOnTouchOutside(false);
            progressDialog.Show();
            try
            {
                // The login id is read from the host HomeActivity, not from this fragment's
                // loginId field.
                var alerts = await widgetViewModel.AllAlerts(int.Parse(this.portfolioId), this.siteRefNo, ((HomeActivity)Activity).loginId);
                // A null Activity after the await means the fragment was detached, so it returns
                // early and skips the widget counter.
                if (this.Activity == null)
                {
                    progressDialog.Dismiss();
                    return;
                }

                // Keeps every alert whose IsAcknowledged is anything other than true.
                this.Alerts = alerts.Where(a => a.IsAcknowledged != true).ToList();
                if (this.Alerts.Count() > 0)
                {
                    // When alerts exist, the Eco_NoAlerts layout is shown and the download icon
                    // enabled; the else branch hides it and disables the icon.
                    view.FindViewById<LinearLayout>(Resource.Id.Eco_NoAlerts).Visibility = ViewStates.Visible;
                    view.FindViewById<ImageView>(Resource.Id.Eco_DownloadIcon).Enabled = true;
                    view.FindViewById<TextView>(Resource.Id.Eco_DefaultName).Visibility = ViewStates.Visible;
                    var textHeading = view.FindViewById<TextView>(Resource.Id.Eco_DefaultName);
                    textHeading.Text = ("Since " + DateTime.Now.AddDays(-4).ToString("dd MMM yy"));    
                    this.sites = widgetViewModel.BindPortfolioAlerts(this.Alerts).ToList();
                    if (this.siteRefNo != "")
                    {
                        view.FindViewById<ExpandableListView>(Resource.Id.Eco_ExpandableList).Visibility = ViewStates.Visible;
                        view.FindViewById<ListView>(Resource.Id.Eco_List).Visibility = ViewStates.Gone;
                        LoadDataExpand(this.siteRefNo);
                    }
                    else
                    {
                        view.FindViewById<ExpandableListView>(Resource.Id.Eco_ExpandableList).Visibility = ViewStates.Gone;
                        view.FindViewById<ListView>(Resource.Id.Eco_List).Visibility = ViewStates.Visible;
                        LoadData();
                    }
                }
                else
                {
                    view.FindViewById<TextView>(Resource.Id.Eco_NoAlertTxtView).Visibility = ViewStates.Visible;
                    view.FindViewById<LinearLayout>(Resource.Id.Eco_NoAlerts).Visibility = ViewStates.Invisible;
                    view.FindViewById<TextView>(Resource.Id.Eco_DefaultName).Visibility = ViewStates.Invisible;
                    view.FindViewById<ImageView>(Resource.Id.Eco_DownloadIcon).Enabled = false;
                }
            }


            catch (Exception ex)
            {

            }
            // Runs after success or a caught exception and raises WidgetCount by one up to
            // WidgetNo, so with WidgetNo 3 a count of 2 becomes 3 and then stays 3.
            if (((MyApplication)this.Activity.Application).WidgetCount < ((MyApplication)this.Activity.Application).WidgetNo)
                ((MyApplication)this.Activity.Application).WidgetCount = ((MyApplication)this.Activity.Application).WidgetCount + 1;

            progressDialog.Dismiss();
        }

        /// <summary>
        /// Set at the start of DownloadPdf and cleared at its end to block repeated taps.
        /// </summary>
        bool IsDownloading = false;
        private void DownloadPdf(string siteNo)
        {
            IsDownloading = true;
            // Creates a "pdf" folder at the external storage root; the file itself is written to
            // the public Downloads folder.
            var dir = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory, "pdf");
            String loc = dir.ToString();

            if (!System.IO.Directory.Exists(loc))
            {
                System.IO.Directory.CreateDirectory(loc);
            }

            Date date = new Date();
            // The timestamp down to seconds goes into the file name as EcoAlerts followed by
            // yyyy-MM-dd_HH-mm-ss and ".pdf".
            string nowStr = Android.Text.Format.DateFormat.Format("yyyy-MM-dd_HH-mm-ss", date);


            var folderPath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath;
            var fileName = "EcoAlerts" + nowStr + ".pdf";
            var path = System.IO.Path.Combine(folderPath, fileName);
            // A file with the same name is deleted first, so the OpenOrCreate write below does not
            // leave old bytes behind.
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
            if (!System.IO.Directory.Exists(folderPath))
            {
                System.IO.Directory.CreateDirectory(folderPath);
            }


            OutputInfo[] raw = null;
            // A single-site export passes only that site's alerts, an empty name and false; the
            // all-sites export passes all alerts, the portfolio name and true.
            if (siteNo != "")
            {
                raw = widgetViewModel.CreateEcoAlertsPdf(fileName, this.Alerts.Where(s => s.SiteRefNo == siteNo).ToList(), "",false);
            }
            else
            {
                raw = widgetViewModel.CreateEcoAlertsPdf(fileName, this.Alerts, ((HomeActivity)this.Activity).portfolioName,true);
            }
            var documentStream = new System.IO.FileStream(path, FileMode.OpenOrCreate, FileAccess.Write);
            for (var page = 0; page < raw.Length; page++)
            {
                raw[page].Document.Save(documentStream);
                documentStream.Flush();
                documentStream.Dispose();
            }
            var uri = Android.Net.Uri.FromFile(new Java.IO.File(path));
            // The media-scan broadcast makes the new file visible to file browsers.
            var mediaScanIntent = new Intent(Intent.ActionMediaScannerScanFile);
            mediaScanIntent.SetData(uri);
            this.Activity.SendBroadcast(mediaScanIntent);
            Android.Widget.Toast.MakeText(this.Activity, "Pdf has been saved to MyFiles on this device", Android.Widget.ToastLength.Long).Show();

            IsDownloading = false;
        }

        /// <summary>
        /// The clicked position indexes sites; the view switches to the expandable list and shows
        /// the arrow so the header can switch back.
        /// </summary>
        void Listview_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var position = e.Position;
            view.FindViewById<ExpandableListView>(Resource.Id.Eco_ExpandableList).Visibility = ViewStates.Visible;
            view.FindViewById<ListView>(Resource.Id.Eco_List).Visibility = ViewStates.Gone;
            view.FindViewById<ImageView>(Resource.Id.Eco_ExpandArrowImage).Visibility = ViewStates.Visible;
            var textHeading = view.FindViewById<TextView>(Resource.Id.Eco_DefaultName);
            textHeading.Text = (sites[position].SiteName);
            this.listviewExpand = view.FindViewById<ExpandableListView>(Resource.Id.Eco_ExpandableList);
            LoadDataExpand(sites[position].SiteRefNo);

        }

        public override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Filters Alerts to one site into the list field, shows its count and binds the expandable
        /// adapter, which also receives this fragment.
        /// </summary>
        private void LoadDataExpand(string siteNo)
        {
            try
            {

                this.list = this.Alerts.Where(s => s.SiteRefNo == siteNo).ToList();
                view.FindViewById<TextView>(Resource.Id.Eco_Count).Text = this.list.Count().ToString();
                var listAdapter = new EcoAlertsAdapter(Activity, this, list);



                listviewExpand.SetAdapter(listAdapter);
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Alerts of the site currently shown in the expandable list.
        /// </summary>
        List<EcoAlertsDataModel> list;
        /// <summary>
        /// Shows the total unacknowledged count and binds the per-site rows to the plain list.
        /// </summary>
        private void LoadData()
        {
            try
            {
                view.FindViewById<TextView>(Resource.Id.Eco_Count).Text = this.Alerts.Count().ToString();
                listview.Adapter = new EcoAlertsSitesAdapter(this.Activity, sites);

            }
            catch (Exception)
            {

            }
        }

    }
}
