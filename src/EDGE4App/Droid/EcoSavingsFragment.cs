/*
 * Shows a three-page pager of eco-savings figures (energy, emission, volume) for a portfolio or
 * site, with period buttons that reload the data and a button that exports it as a PDF. The host
 * fragment fetches the list through the widget view model, remembers the chosen period under the
 * "EcoTab" preference, and hands the same list to a new adapter on every reload. Each page
 * fragment picks its own entry from that shared list by parameter name. The heading switches
 * between "ECO SAVINGS" and "ECO PERFORMANCE" from the sign of the selected page's savings value.
 * Both fragments expect to be hosted by HomeActivity inside MyApplication, which they cast to
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Content;
using Android.Webkit;
using Android.Support.V4.View;
using TorreRa.ViewModels;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using EDGE4App.Droid.Helpers;
using System.IO;
using TorreRa.Helpers;
using Android.Graphics;

namespace EDGE4App.Droid
{

    /// <summary>
    /// Host fragment: owns the pager, tab indicator, period buttons and PDF export. The caller must
    /// set portfolioId and siteRefNo before the view is created, because loading starts inside
    /// OnCreateView.
    /// </summary>
    public class EcoSavingsFragment : Android.Support.V4.App.Fragment
    {
       
        public int loginId;
        /// <summary>
        /// Period code read from preferences at view creation: 1 to 4 match the sun, week, month
        /// and year buttons, with 3 used when nothing is saved.
        /// </summary>
        private int periodType;
        public View view;
        private WidgetViewModel widgetViewModel;
        private View WaterTab;
        /// <summary>
        /// Latest fetched list. It stays null until the first successful fetch and is replaced, not
        /// edited, on each reload.
        /// </summary>
        private List<TorreRa.Models.EcoSavingsModel> ecoSavings;
        private ViewPager mPager;
        private TorreRa.Helpers.AppPreferences appPreferences;
        /// <summary>
        /// Parsed with int.Parse when loading, so it must hold a number. Otherwise the load fails
        /// and shows the error toast.
        /// </summary>
        public string portfolioId
        {
            get; set;
        }

        public string dateOfInterest
        {
            get; set;
        }

        /// <summary>
        /// An empty string means no single site. DownloadPdf then passes an empty site name. Any
        /// other value must match a SiteRefNo in HomeActivity.sitesList for the PDF path.
        /// </summary>
        public string siteRefNo
        {
            get; set;
        }

        public string DefaultName { get; set; }

        /// <summary>
        /// Page index (0 to 2) last passed to CreateTitleHeading. BindWidget reuses it so the
        /// heading still matches the visible page after a reload.
        /// </summary>
        private int topTabIndex;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
            // Created here, before OnCreateView, because LoadEcoSavings needs it.
            widgetViewModel = new WidgetViewModel();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
        Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Inflating through a clone of the inflater wrapped in Theme_Base styles this layout
            // with that theme, whatever theme the activity uses.
            ContextThemeWrapper cw = new ContextThemeWrapper(Activity, Resource.Style.Theme_Base);
            LayoutInflater localInflater = inflater.CloneInContext(cw);

            view = localInflater.Inflate(Resource.Layout.EcoSavingsFrag, container, false);

            Context c = global::Android.App.Application.Context;
            appPreferences = new TorreRa.Helpers.AppPreferences(c);

            // The saved string is converted with Convert.ToInt32. An empty or missing key falls
            // back to 3, so a first visit opens on the month period.
            string key = appPreferences.getKey("EcoTab");

            if (string.IsNullOrEmpty(key))
            {
                periodType = 3;
            }
            else
            {
                periodType = Convert.ToInt32(key);
            }
            // Not awaited: the method runs until its first pending await and then returns. The
            // adapter below may therefore be built while ecoSavings is still null or holds the old
            // list. BindWidget swaps in a fresh adapter once the fetch finishes.
            LoadEcoSavings(periodType);

            var period = view.FindViewById<TextView>(Resource.Id.period);
            // Shows the previous day's date, because the label reads as "As of" yesterday, in a
            // form like "04 Mar 21".
            period.Text = string.Format("As of {0}", DateTime.Now.AddDays(-1).ToString("dd MMM yy"));
            var adapter = new EcoSavingsAdapter(Activity.SupportFragmentManager, ecoSavings);
            mPager = view.FindViewById<ViewPager>(Resource.Id.ecosavings_pager);
            mPager.Adapter = adapter;
            // With three pages, a limit of 2 keeps every page created from any position, so
            // switching tabs does not rebuild page fragments.
            mPager.OffscreenPageLimit = 2;

            var indicator = view.FindViewById<TabPageIndicator>(Resource.Id.ecosavingsIndicator);
            indicator.SetViewPager(mPager);
            // Updates the heading for the newly selected page. The null check skips this before
            // the first fetch completes.
            mPager.PageSelected += (s, e) =>
            {
                if (ecoSavings != null)
                {
                    CreateTitleHeading(e.Position);
                }
            };

            // The indicator's first child holds the tab views. Only TextView tabs are restyled to
            // 11sp normal weight; other child types are left as they are.
            ViewGroup vg = (ViewGroup)indicator.GetChildAt(0);
            int tabsCount = vg.ChildCount;
            for (int j = 0; j < tabsCount; j++)
            {
                View nextChild = vg.GetChildAt(j);
                if (nextChild is TextView)
                {
                    ((TextView)nextChild).SetTextSize(global::Android.Util.ComplexUnitType.Sp, 11);
                    ((TextView)nextChild).SetTypeface(Typeface.Default, TypefaceStyle.Normal);
                }
            }

            // The four period buttons map to codes 1 (sun), 2 (week), 3 (month) and 4 (year). Each
            // click fetches again and saves that code. The periodType field keeps its startup
            // value, because LoadEcoSavings uses its own parameter.
            var sunDown = view.FindViewById<ImageView>(Resource.Id.sun_down);
            sunDown.Click += async (s, e) =>
            {
                await LoadEcoSavings(1);
               
            };

            var weekDown = view.FindViewById<ImageView>(Resource.Id.week_down);
            weekDown.Click += async (s, e) =>
            {
                await LoadEcoSavings(2);
            };

            var monthDown = view.FindViewById<ImageView>(Resource.Id.month_down);
            monthDown.Click += async (s, e) =>
            {
                await LoadEcoSavings(3);
            };

            var yearDown = view.FindViewById<ImageView>(Resource.Id.year_down);
            yearDown.Click += async (s, e) =>
            {
                await LoadEcoSavings(4);
            };

            // Export runs only when at least one entry is loaded. Below Android M it saves at
            // once. On M and later it saves only if the Utils call returns true.
            var download = view.FindViewById<ImageView>(Resource.Id.downloadpdf);
            download.Click += (s, e) =>
            {
                if (ecoSavings != null && ecoSavings.Count > 0)
                {
                    Utils util = new Utils();
                    if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.M)
                    {
                        DownloadPdf();
                    }
                    else
                    {
                        if (util.CreateSaveBitmapPermissionAsync(Activity))
                        {
                            DownloadPdf();
                        }
                    }
                }
            };
            return view;

        }

        /// <summary>
        /// Sets the heading for page index 0, 1 or 2 from that page's entry. It checks SavingsValue
        /// &gt;= 0, so a value of 0 gives "ECO SAVINGS" and -2.5 gives "ECO PERFORMANCE". A missing
        /// entry also gives "ECO PERFORMANCE", and any other index leaves the heading unchanged.
        /// </summary>
        private void CreateTitleHeading(int index)
        {
            if (index == 0)
            {
                topTabIndex = index;
                // Matching upper-cases the stored name, so "Energy" or "energy" also match. The
                // first match wins if there are duplicates.
                var data = ecoSavings.Where(p => p.ParameterName.ToUpper() == "ENERGY").ToList().FirstOrDefault();
                if (data != null && data.SavingsValue >= 0)
                {
                    view.FindViewById<TextView>(Resource.Id.title_heading).Text = "ECO SAVINGS";
                }
                else
                {
                    view.FindViewById<TextView>(Resource.Id.title_heading).Text = "ECO PERFORMANCE";
                }
            }
            else if (index == 1)
            {
                topTabIndex = index;
                var data = ecoSavings.Where(p => p.ParameterName.ToUpper() == "EMISSION").ToList().FirstOrDefault();
                if (data != null && data.SavingsValue >= 0)
                {
                    view.FindViewById<TextView>(Resource.Id.title_heading).Text = "ECO SAVINGS";
                }
                else
                {
                    view.FindViewById<TextView>(Resource.Id.title_heading).Text = "ECO PERFORMANCE";
                }
            }
            else if (index == 2)
            {
                topTabIndex = index;
                var data = ecoSavings.Where(p => p.ParameterName.ToUpper() == "VOLUME").ToList().FirstOrDefault();
                if (data != null && data.SavingsValue >= 0)
                {
                    view.FindViewById<TextView>(Resource.Id.title_heading).Text = "ECO SAVINGS";
                }
                else
                {
                    view.FindViewById<TextView>(Resource.Id.title_heading).Text = "ECO PERFORMANCE";
                }
            }
        }

        /// <summary>
        /// Rebinds the pager after each successful fetch. A new adapter wraps the new list, and the
        /// indicator is reattached and told to refresh.
        /// </summary>
        private void BindWidget()
        {
            // A new adapter is built instead of updating the old one, because the page fragments
            // received their list in their constructors.
            var adapter = new EcoSavingsAdapter(Activity.SupportFragmentManager, ecoSavings);

            mPager.Adapter = adapter;

            var indicator =  view.FindViewById<TabPageIndicator>(Resource.Id.ecosavingsIndicator);

            indicator.SetViewPager(mPager);
            indicator.NotifyDataSetChanged();
            adapter.NotifyDataSetChanged();
            // Calls CreateTitleHeading with the stored index rather than the pager's current item,
            // to restore the heading for the last selected page.
            CreateTitleHeading(topTabIndex);
            // Same tab styling as in OnCreateView, applied again to whatever tab views the
            // indicator holds after its refresh.
            ViewGroup vg = (ViewGroup)indicator.GetChildAt(0);
            int tabsCount = vg.ChildCount;
            for (int j = 0; j < tabsCount; j++)
            {
                View nextChild = vg.GetChildAt(j);
                if (nextChild is TextView)
                {
                    ((TextView)nextChild).SetTextSize(global::Android.Util.ComplexUnitType.Sp, 11);
                    ((TextView)nextChild).SetTypeface(Typeface.Default, TypefaceStyle.Normal);
                }
            }
        }

        /// <summary>
        /// Fetches data for the given period code (1 to 4) and returns true only when the fetch and
        /// rebind both succeed. The parameter shadows the periodType field. HomeActivity must be
        /// the host, because loginId is read from it.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> LoadEcoSavings(int periodType)
        {
            // A modal, non-cancelable dialog, so the user cannot press another period button while
            // this fetch is running.
            ProgressDialog progressDialog = new ProgressDialog(Activity, Android.App.AlertDialog.ThemeTraditional);
            progressDialog.SetMessage("Please wait...");
            progressDialog.SetCancelable(false);
            progressDialog.SetCanceledOnTouchOutside(false);
            progressDialog.Show();

            bool loaded = false;
            try
            {
                // Runs before the try's later steps, so a failed fetch leaves the previous list in
                // place and the saved period unchanged. Any exception here or in the rebinding
                // below is shown as a toast, and the dialog is still dismissed.
                this.ecoSavings = await widgetViewModel.GetEcoSavings(int.Parse(portfolioId), siteRefNo, ((HomeActivity)Activity).loginId, periodType);
                // Saving the period only after the fetch returns means the next OnCreateView
                // reopens on the last period that actually loaded.
                appPreferences.saveKey("EcoTab", periodType.ToString());
                // Highlights the chosen period button in #DEDEDE and resets the other three to
                // white. Any code outside 1 to 4 leaves the button colours unchanged.
                if (periodType == 1)
                {

                    view.FindViewById<ImageView>(Resource.Id.sun_down).SetBackgroundColor(Color.ParseColor("#DEDEDE"));
                    view.FindViewById<ImageView>(Resource.Id.week_down).SetBackgroundColor(Color.ParseColor("#FFFFFF"));
                    view.FindViewById<ImageView>(Resource.Id.month_down).SetBackgroundColor(Color.ParseColor("#FFFFFF"));
                    view.FindViewById<ImageView>(Resource.Id.year_down).SetBackgroundColor(Color.ParseColor("#FFFFFF"));
                }
                else if (periodType == 2)
                {
                    view.FindViewById<ImageView>(Resource.Id.sun_down).SetBackgroundColor(Color.ParseColor("#FFFFFF"));
                    view.FindViewById<ImageView>(Resource.Id.week_down).SetBackgroundColor(Color.ParseColor("#DEDEDE"));
                    view.FindViewById<ImageView>(Resource.Id.month_down).SetBackgroundColor(Color.ParseColor("#FFFFFF"));
                    view.FindViewById<ImageView>(Resource.Id.year_down).SetBackgroundColor(Color.ParseColor("#FFFFFF"));
                }
                else if (periodType == 3)
                {
                    view.FindViewById<ImageView>(Resource.Id.sun_down).SetBackgroundColor(Color.ParseColor("#FFFFFF"));
                    view.FindViewById<ImageView>(Resource.Id.week_down).SetBackgroundColor(Color.ParseColor("#FFFFFF"));
                    view.FindViewById<ImageView>(Resource.Id.month_down).SetBackgroundColor(Color.ParseColor("#DEDEDE"));
                    view.FindViewById<ImageView>(Resource.Id.year_down).SetBackgroundColor(Color.ParseColor("#FFFFFF"));
                }
                else if (periodType == 4)
                {
                    view.FindViewById<ImageView>(Resource.Id.sun_down).SetBackgroundColor(Color.ParseColor("#FFFFFF"));
                    view.FindViewById<ImageView>(Resource.Id.week_down).SetBackgroundColor(Color.ParseColor("#FFFFFF"));
                    view.FindViewById<ImageView>(Resource.Id.month_down).SetBackgroundColor(Color.ParseColor("#FFFFFF"));
                    view.FindViewById<ImageView>(Resource.Id.year_down).SetBackgroundColor(Color.ParseColor("#DEDEDE"));
                }
                // Runs after the list is assigned, so the new adapter, heading and pages all see
                // the fresh data.
                BindWidget();
                loaded = true;
            }
            catch (Exception)
            {
                Toast.MakeText(Activity, GetText(Resource.String.ErrorMessage), ToastLength.Long).Show();
            }
            // The app-wide WidgetCount is raised by one per load, on success or failure, and is
            // never pushed past WidgetNo. Example: with WidgetNo 3, loads move it 0 to 1 to 2 to
            // 3, then it stays at 3.
            if (((MyApplication)this.Activity.Application).WidgetCount < ((MyApplication)this.Activity.Application).WidgetNo)
            {
                ((MyApplication)this.Activity.Application).WidgetCount = ((MyApplication)this.Activity.Application).WidgetCount + 1;

            }
            // Reached on both success and failure, because the catch above handles everything, so
            // the non-cancelable dialog cannot stay on screen after a failed fetch.
            progressDialog.Dismiss();
            return loaded;

        }

        /// <summary>
        /// Writes the loaded list as a PDF into the public Downloads folder, then asks the media
        /// scanner to index the file. It also makes sure a "pdf" folder exists at the root of
        /// external storage.
        /// </summary>
        private void DownloadPdf()
        {
            var dir = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory, "pdf").ToString();
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            Java.Util.Date time = new Java.Util.Date();
            // The timestamp goes into the file name, so exports produce files like
            // EcoSavings<yyyy-MM-dd_HH-mm-ss>.pdf. Two exports within the same second share a
            // name, and the delete below clears the earlier one.
            var formatted = Android.Text.Format.DateFormat.Format("yyyy-MM-dd_HH-mm-ss", time);
            var documentsPath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath;
            var filename = "EcoSavings" + formatted + ".pdf";
            var filePath = System.IO.Path.Combine(documentsPath, filename);
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            if (!Directory.Exists(documentsPath))
            {
                Directory.CreateDirectory(documentsPath);
            }
            OutputInfo[] outputInfo = null;
            // With a site set, its display name is looked up in HomeActivity.sitesList by
            // SiteRefNo. FirstOrDefault returning null for an unknown reference would throw on
            // .SiteName.
            if (siteRefNo != "")
            {
                outputInfo = widgetViewModel.CreateEcoSavingsPdf(filename, ecoSavings, ((HomeActivity)this.Activity).portfolioName, ((HomeActivity)this.Activity).sitesList.Where(p => p.SiteRefNo == siteRefNo).FirstOrDefault().SiteName);
            }
            else {
                outputInfo = widgetViewModel.CreateEcoSavingsPdf(filename, ecoSavings, ((HomeActivity)this.Activity).portfolioName, "");
            }


            // OpenOrCreate on a path deleted just above, so this creates a new file.
            FileStream localOutputStream = new System.IO.FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write);

            for (int i = 0; i < outputInfo.Length; i++)
            {
                outputInfo[i].Document.Save(localOutputStream);
                localOutputStream.Flush();
                localOutputStream.Dispose();
            }

            // Broadcasting the scan request lets file browsers and other apps see the new PDF
            // without a device rescan.
            var mediaScanIntent = new Intent(Intent.ActionMediaScannerScanFile);
            var contentUri = Android.Net.Uri.FromFile(new Java.IO.File(filePath));
            mediaScanIntent.SetData(contentUri);
            Activity.SendBroadcast(mediaScanIntent);
            Toast.MakeText(Activity, "Pdf has been saved to MyFiles on this device", ToastLength.Long).Show();

        }


    }


    /// <summary>
    /// One pager page: shows the entry for its position (0 energy, 1 emission, 2 volume), with an
    /// HTML description, an equivalent-object count and an image. It shows a no-data message when
    /// the list is null or the entry is missing.
    /// </summary>
    public class EcoSavingsTabFragment : Android.Support.V4.App.Fragment
    {
        private int position;
        private List<TorreRa.Models.EcoSavingsModel> ecoSavings;


        /// <summary>
        /// Used when the framework creates the fragment itself. Position then defaults to 0 and the
        /// list to null, which shows the no-data message.
        /// </summary>
        public EcoSavingsTabFragment()
        {
        }

        /// <summary>
        /// Holds a reference to the host's list rather than a copy, so the page reflects whatever
        /// list the adapter was built with.
        /// </summary>
        public EcoSavingsTabFragment(int position, List<TorreRa.Models.EcoSavingsModel> ecoSavings)
            : base()
        {
            this.position = position;
            this.ecoSavings = ecoSavings;

        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Retaining the instance keeps the fragment object across activity re-creation, so the
            // position and list set through the constructor are not lost.
            RetainInstance = true;
        }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
                                    Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Inflated with a null parent, so the layout's root layout parameters are not resolved
            // against the pager.
            var view = inflater.Inflate(Resource.Layout.Test, null);

            ImageView img = (ImageView)view.FindViewById(Resource.Id.EqTypeImageView);
            WebView webView = view.FindViewById<WebView>(Resource.Id.DescriptionWebView);
            // JavaScript is enabled so scripts inside the server-supplied description HTML can
            // run.
            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.DefaultFontSize = 12;

            // Positions 0, 1 and 2 differ only in the parameter name they match. Any other
            // position returns the view with its layout defaults, since NoDataShow is not called.
            if (position == 0)
            {
                if (ecoSavings != null)
                {

                    if (ecoSavings.Where(m => m.ParameterName.ToUpper() == "ENERGY").FirstOrDefault() != null)
                    {
                        var data = ecoSavings.Where(p => p.ParameterName.ToUpper() == "ENERGY").ToList().FirstOrDefault();
                        NoDataShow(view, false);

                        // Empty base URL: the description is loaded as inline HTML with no page
                        // origin for relative links to resolve against.
                        webView.LoadDataWithBaseURL("", data.ObjectDetailDescription,
                           "text/html", "UTF-8", "");
                        // Adds thousands separators and at most two decimals, trimming trailing
                        // zeros. For example 12345.678 shows as "12,345.68" and 3.0 as "3".
                        view.FindViewById<TextView>(Resource.Id.NumberOfEq).Text = string.Format("{0:#,##0.##}", data.EquivalentNumberOfObjects);
                        SetImage(img, data.ObjectName);
                    }
                    else
                    {

                        NoDataShow(view, true);
                    }
                }
                else
                {
                    NoDataShow(view, true);
                }
            }
            else if (position == 1)
            {
                if (ecoSavings != null)
                {

                    if (ecoSavings.Where(m => m.ParameterName.ToUpper() == "EMISSION").FirstOrDefault() != null)
                    {
                        var data = ecoSavings.Where(p => p.ParameterName.ToUpper() == "EMISSION").ToList().FirstOrDefault();
                        NoDataShow(view, false);

                        webView.LoadDataWithBaseURL("", data.ObjectDetailDescription,
                           "text/html", "UTF-8", "");
                        view.FindViewById<TextView>(Resource.Id.NumberOfEq).Text = string.Format("{0:#,##0.##}", data.EquivalentNumberOfObjects);
                        SetImage(img, data.ObjectName);
                    }
                    else
                    {

                        NoDataShow(view, true);
                    }
                }
                else
                {
                    NoDataShow(view, true);
                }
            }
            else if (position == 2)
            {
                if (ecoSavings != null)
                {

                    if (ecoSavings.Where(m => m.ParameterName.ToUpper() == "VOLUME").FirstOrDefault() != null)
                    {
                        var data = ecoSavings.Where(p => p.ParameterName.ToUpper() == "VOLUME").ToList().FirstOrDefault(); 
                        NoDataShow(view, false);

                        webView.LoadDataWithBaseURL("", data.ObjectDetailDescription,
                           "text/html", "UTF-8", "");
                        view.FindViewById<TextView>(Resource.Id.NumberOfEq).Text = string.Format("{0:#,##0.##}", data.EquivalentNumberOfObjects);
                        SetImage(img, data.ObjectName);
                    }
                    else
                    {

                        NoDataShow(view, true);
                    }
                }
                else
                {
                    NoDataShow(view, true);
                }
            }

            return view;
        }

        /// <summary>
        /// Toggles between the data view and the no-data message. With show true, both data layouts
        /// are Gone and the message is Visible; with false, the reverse.
        /// </summary>
        void NoDataShow(View view, bool show)
        {
            if (show)
            {
                view.FindViewById<LinearLayout>(Resource.Id.datalayout).Visibility = ViewStates.Gone;
                view.FindViewById<LinearLayout>(Resource.Id.numberofeq).Visibility = ViewStates.Gone;
                view.FindViewById<TextView>(Resource.Id.nodata_msg).Visibility = ViewStates.Visible;
            }
            else
            {
                view.FindViewById<LinearLayout>(Resource.Id.datalayout).Visibility = ViewStates.Visible;
                view.FindViewById<LinearLayout>(Resource.Id.numberofeq).Visibility = ViewStates.Visible;
                view.FindViewById<TextView>(Resource.Id.nodata_msg).Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Picks the drawable for an equivalent object by its upper-cased name, so "Bus" and "BUS"
        /// both match.
        /// </summary>
        void SetImage(ImageView image, string objectName)
        {
            switch (objectName.ToUpper())
            {
                case "CAN":
                    image.SetImageResource(Resource.Drawable.EqCan);
                    break;
                case "BOTTLE":
                    image.SetImageResource(Resource.Drawable.EqBottle);
                    break;
                case "POOL":
                    image.SetImageResource(Resource.Drawable.EqPool);
                    break;
                case "HOUSE":
                    image.SetImageResource(Resource.Drawable.EqHouse);
                    break;
                case "STADIUM":
                    image.SetImageResource(Resource.Drawable.EqStadium);
                    break;
                case "CAR":
                    image.SetImageResource(Resource.Drawable.EqCarSml);
                    break;
                case "BUS":
                    image.SetImageResource(Resource.Drawable.EqBus);
                    break;
                case "AEROPLANE":
                    image.SetImageResource(Resource.Drawable.EqAeoplaneLarge);
                    break;
                case "REFRIGERATOR":
                    image.SetImageResource(Resource.Drawable.EqFridge);
                    break;
                case "LIGHTBULB":
                    image.SetImageResource(Resource.Drawable.EqLighgbulb);
                    break;
                // Unknown names leave the image as the layout defined it.
                default:
                    break;
            }
        }
    }
}
