/*
 * Android support fragment that shows a ranked site table for a portfolio, lets the user switch
 * between a consumption and a savings ranking, and exports the ranking first to a popup and then
 * to a PDF in the Downloads folder. OnCreateView inflates the main and popup layouts and wires the
 * handlers. OnResume and the radio buttons turn newSites into a display model through the
 * leaderboard business object and pass it to BindLeaderboard, which rebuilds the table and keeps
 * the rows in sitesListForPdf. BindLeaderboard then starts the async average rating load, which
 * fills energy and water star rows through BindStarRating. The export button opens the popup from
 * sitesListForPdf, and the popup's download button writes the PDF using the unit label the popup
 * step stored.
 */
namespace EDGE4App.Droid
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.IO;

    using Android.Content;
    using Android.OS;
    using Android.Text.Format;
    using Android.Views;
    using Android.Widget;
    using Android.Support.V4.App;
    using Android.Util;
    using Android.Graphics;

    using EDGE4App.Droid.Helpers;

    using TorreRa.AveragePortfolioRating;
    using TorreRa.Leaderboard;
    using TorreRa.Models;

    /// <summary>
    /// Reads its inputs from the four public properties below; none of them is assigned inside this
    /// class, so they must be set before OnResume binds.
    /// </summary>
    public class LeaderBoard : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Root of the inflated Leaderboard layout; every later lookup goes through it, so
        /// BindLeaderboard and the rating loader can only run after OnCreateView.
        /// </summary>
        private View rootView;
        /// <summary>
        /// Created in OnCreateView and used by OnResume, the radio handlers and the PDF download,
        /// so OnCreateView must have run before any of them.
        /// </summary>
        private LeaderboardBL objLeaderboardBL;
        /// <summary>
        /// Rows of the last bound model, with entry 0 holding header labels; the export popup and
        /// the PDF download both read it, so they show whichever ranking was bound last.
        /// </summary>
        private IList<SiteDataDisplayModel> sitesListForPdf;
        /// <summary>
        /// Recreated on each pass through BindLeaderboard's try block, just before the rating load
        /// that uses it.
        /// </summary>
        private AveragePortfolioRatingBL objAverageNabersRating;
        private AvgPortfolioRating averageNabersRatingData;
        /// <summary>
        /// Inflated once per view creation and reused as the content of every export popup, which
        /// is why its download handler is attached only once.
        /// </summary>
        private ViewGroup popupLayout;
        /// <summary>
        /// True only when OnResume found sites; the rating loader uses it to keep the table visible
        /// when both ratings are missing but site rows exist.
        /// </summary>
        private Boolean topData = false;

        public string portfolioId { get; set; }

        public string dateOfInterest { get; set; }

        public string siteRefNo { get; set; }

        /// <summary>
        /// Source rows for both rankings; null or empty makes OnResume bind an empty model, and
        /// null also blocks the export button.
        /// </summary>
        public IList<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> newSites { get; set; }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            rootView = (ViewGroup)inflater.Inflate(Resource.Layout.Leaderboard, container, false);
            popupLayout = (ViewGroup)inflater.Inflate(Resource.Layout.LeaderboardPopup, container, false);

            var ratingWindow = rootView.FindViewById<RelativeLayout>(Resource.Id.linearLayoutForLabel);
            var radioConsumption = rootView.FindViewById<RadioButton>(Resource.Id.radioConsumption);
            var radioReduction = rootView.FindViewById<RadioButton>(Resource.Id.radioReduction);
            var imgLeaderBoardExport = rootView.FindViewById<ImageView>(Resource.Id.imageLeaderBoardExport);

            imgLeaderBoardExport.Click += ImgLeaderBoardExport_Click;
            // The download handler is attached once, to the popup layout inflated above, so one
            // download tap writes the PDF once however often the popup is opened.
            popupLayout.FindViewById<ImageView>(Resource.Id.imagePopupExportDownload).Click += delegate(object s, EventArgs e)
            {
                var utils = new EDGE4App.Droid.Helpers.Utils();
                // Below Android M, storage permission is granted at install, so the PDF is written
                // directly; from M on, it is written only when the permission helper returns true.
                if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.M)
                {
                    download_LeaderBoardPDF(sitesListForPdf);
                }
                else
                {
                    if (utils.CreateSaveBitmapPermissionAsync(this.Activity))
                    {
                        download_LeaderBoardPDF(sitesListForPdf);
                    }
                }
            };
            // Export stays disabled until BindLeaderboard binds a table with at least one data
            // row.
            imgLeaderBoardExport.Enabled = false;
            objLeaderboardBL = new LeaderboardBL();
            // Below Lollipop, the NestedScroll helper links the table to the main scroll view of
            // the fragment with id fragment2, when that fragment exists.
            if (Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
            {
                var fragment = FragmentManager.FindFragmentById(Resource.Id.fragment2);
                if (fragment != null)
                {
                    EDGE4App.Droid.Helpers.Utils.NestedScroll(((WidgetLayoutFragment)fragment).mainScrollView, rootView.FindViewById<TableLayout>(Resource.Id.leaderboardTable));
                }
            }
            var txtView = rootView.FindViewById<TextView>(Resource.Id.txtPortfoliosTitlemat);
            // A tap shows a short toast that spells out the MAT abbreviation on a grey background,
            // placed at the title's screen position shifted 20 pixels down; a title at (40, 300)
            // gives a toast offset of (40, 320).
            txtView.Click += delegate(object s, EventArgs e)
            {
                Toast msg = Toast.MakeText(Activity, "Moving Annual Total", ToastLength.Short);
                View view = msg.View;
                TextView text = (TextView)view.FindViewById(Android.Resource.Id.Message);
                text.SetTextColor(Android.Graphics.Color.ParseColor("#000000"));
                text.TextSize = 14;
                view.SetBackgroundColor(Android.Graphics.Color.ParseColor("#cccccc"));
                int[] pos = new int[2];
                txtView.GetLocationOnScreen(pos);
                msg.SetGravity(GravityFlags.Top | GravityFlags.Left, pos[0], pos[1] + 20);
                msg.Show();
            };

            // Each radio tap rebuilds the model from newSites for its mode and rebinds, which also
            // sets the radio pair and reloads the ratings.
            radioConsumption.Click += delegate(object s, EventArgs e)
            {
                var consumptionResponse = objLeaderboardBL.ConvertToLeaderboardWidgetObject(newSites, "Consumption", siteRefNo);
                BindLeaderboard(consumptionResponse, "Consumption");
            };
            radioReduction.Click += delegate(object s, EventArgs e)
            {
                var reductionResponse = objLeaderboardBL.ConvertToLeaderboardWidgetObject(newSites, "Savings", siteRefNo);
                BindLeaderboard(reductionResponse, "Savings");
            };
            return rootView;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Every resume rebinds the consumption ranking, so a savings selection made earlier is
            // reset when the fragment comes back.
            if (this.newSites != null && newSites.Count > 0)
            {
                topData = true;
                var objLeaderboardModel = objLeaderboardBL.ConvertToLeaderboardWidgetObject(newSites, "Consumption", siteRefNo);
                BindLeaderboard(objLeaderboardModel, "Consumption");
            }

            else
            {
                topData = false;
                // An empty model is still bound so the title, table and rating area are reset; the
                // no-data label is then forced visible.
                BindLeaderboard(new LeaderboardDisplayModel(), "Consumption");
                rootView.FindViewById<TextView>(Resource.Id.txtNoDataAvailable).Visibility = ViewStates.Visible;
            }
        }

        private void ImgLeaderBoardExport_Click(object sender, EventArgs e)
        {
            // export_Leaderbord reads sitesListForPdf, which BindLeaderboard fills, rather than
            // newSites.
            if (newSites != null)
            {
                export_Leaderbord();
            }
        }

        /// <summary>
        /// Rebuilds the table from the model, using entry 0 of SiteData as header labels and the
        /// rest as rows. A param of "Consumption" or "Savings" checks the matching radio; any other
        /// value leaves the radios as they are.
        /// </summary>
        public void BindLeaderboard(LeaderboardDisplayModel objLeaderboardModel, string param)
        {
            // dateOfInterest must parse with Convert.ToDateTime; the title shows its month and
            // two-digit year.
            rootView.FindViewById<TextView>(Resource.Id.txtPortfoliosTitlemat).Text = string.Format("MAT - {0}", (Convert.ToDateTime(this.dateOfInterest).ToString("MMM yy")));
            var ratingWindow = rootView.FindViewById<RelativeLayout>(Resource.Id.linearLayoutForLabel);
            this.sitesListForPdf = objLeaderboardModel.SiteData;
            TableLayout leaderboardTable = ratingWindow.FindViewById<TableLayout>(Resource.Id.leaderboardTable);
            var scrollView = ratingWindow.FindViewById<ScrollView>(Resource.Id.scroll1);
            var radioConsumption = ratingWindow.FindViewById<RadioButton>(Resource.Id.radioConsumption);
            var radioReduction = ratingWindow.FindViewById<RadioButton>(Resource.Id.radioReduction);
            if (param == "Consumption")
            {
                radioConsumption.Checked = true;
                radioReduction.Checked = false;
            }
            else if (param == "Savings")
            {
                radioConsumption.Checked = false;
                radioReduction.Checked = true;
            }

            // Cell sizes are pixel fractions of the parent FrameLayout's current width, so the
            // view must already sit in a FrameLayout. A width of 1000 gives rank 100, name 520,
            // spacer 30, value 370, spacer 30 and a row height of 160.
            var parentFrame = (FrameLayout)rootView.Parent;
            var headerColW2 = Convert.ToInt32(parentFrame.Width * 0.1);
            var headerColW3 = Convert.ToInt32(parentFrame.Width * 0.52);
            var headerColW4 = Convert.ToInt32(parentFrame.Width * 0.03);
            var headerColW5 = Convert.ToInt32(parentFrame.Width * 0.37);
            var headerColW6 = Convert.ToInt32(parentFrame.Width * 0.03);
            var headerColH = Convert.ToInt32(parentFrame.Width * 0.16);
            TableRow trHeader = new TableRow(Activity);

            // Cleared on each bind, so switching modes replaces the rows instead of appending to
            // them.
            leaderboardTable.RemoveAllViews();

            // The scroll view gets 45% of the parent height, so 800 gives 360; the rating loader
            // may later stretch it to fill the parent.
            LinearLayout.LayoutParams wd = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, Convert.ToInt32(parentFrame.Height * 0.45));
            scrollView.LayoutParameters = wd;

            try
            {
                // More than one entry is needed because entry 0 only supplies header text; a model
                // holding just that entry shows the no-data state.
                if (objLeaderboardModel.isDataAvailable && objLeaderboardModel.SiteData.Count() > 1)
                {
                    rootView.FindViewById<TextView>(Resource.Id.txtPortfoliosTitlemat).Visibility = ViewStates.Visible;
                    rootView.FindViewById<TextView>(Resource.Id.txtNoDataAvailable).Visibility = ViewStates.Gone;
                    rootView.FindViewById<ImageView>(Resource.Id.imageLeaderBoardExport).Enabled = true;
                    rootView.FindViewById<ImageView>(Resource.Id.imageLeaderBoardExport).Enabled = true;
                    var siteRankValue = string.Empty;
                    var siteName = string.Empty;
                    var siteReading = string.Empty;

                    TextView rankHeader = new TextView(Activity);
                    rankHeader.Text = "";
                    rankHeader.SetWidth(headerColW2);
                    rankHeader.SetHeight(headerColH);
                    trHeader.AddView(rankHeader);

                    TextView siteNameHeader = new TextView(Activity); // Header Cell Site Name
                    // Header cells take their text from entry 0 rather than fixed strings, so the
                    // column labels come from the business layer.
                    siteNameHeader.Text = objLeaderboardModel.SiteData[0].SiteName;
                    siteNameHeader.SetTextColor(Android.Graphics.Color.ParseColor("#58585A"));
                    siteNameHeader.Gravity = GravityFlags.Left;
                    siteNameHeader.SetTextSize(ComplexUnitType.Sp, 12);
                    siteNameHeader.SetHeight(headerColH);
                    siteNameHeader.SetWidth(headerColW3);
                    trHeader.AddView(siteNameHeader);

                    //// Header Cell for spase
                    TextView spaceColLabel = new TextView(Activity);
                    spaceColLabel.Text = "";
                    spaceColLabel.SetWidth(headerColW4);
                    spaceColLabel.SetHeight(headerColH);
                    trHeader.AddView(spaceColLabel);

                    //// Header Cell for reading 
                    TextView readingHeader = new TextView(Activity);
                    readingHeader.Text = objLeaderboardModel.SiteData[0].Value;
                    readingHeader.SetTextColor(Android.Graphics.Color.ParseColor("#58585A"));
                    readingHeader.Gravity = GravityFlags.Left;
                    readingHeader.SetTextSize(ComplexUnitType.Sp, 12);
                    readingHeader.SetWidth(headerColW5);
                    readingHeader.SetHeight(headerColH);
                    trHeader.AddView(readingHeader);
                    //// Header Cell for spase
                    TextView spaceColLabel1 = new TextView(Activity);
                    spaceColLabel1.Text = "";
                    spaceColLabel1.SetWidth(headerColW6);
                    spaceColLabel1.SetHeight(headerColH);
                    trHeader.AddView(spaceColLabel1);

                    // Add header to table
                    leaderboardTable.AddView(trHeader, 0);

                    // Add data row
                    for (int i = 1; i < objLeaderboardModel.SiteData.Count(); i++)
                    {
                        TableRow trRow = new TableRow(Activity);
                        siteRankValue = objLeaderboardModel.SiteData[i].Rank;
                        siteName = objLeaderboardModel.SiteData[i].SiteName;
                        siteReading = objLeaderboardModel.SiteData[i].Value;

                        TextView rankValue = new TextView(Activity);
                        rankValue.Text = siteRankValue;
                        rankValue.SetTextColor(Android.Graphics.Color.ParseColor("#58585A"));
                        rankValue.Gravity = GravityFlags.Left;
                        rankValue.SetTextSize(ComplexUnitType.Sp, 12);
                        rankValue.SetWidth(headerColW2);
                        rankValue.SetHeight(headerColH);
                        // Only the rank cell gets 4 pixels of left padding.
                        rankValue.SetPadding(4, 0, 0, 0);
                        trRow.AddView(rankValue);

                        TextView siteNameValue = new TextView(Activity);
                        siteNameValue.Text = siteName;
                        siteNameValue.SetTextColor(Android.Graphics.Color.ParseColor("#58585A"));
                        siteNameValue.Gravity = GravityFlags.Left;
                        siteNameValue.SetTextSize(ComplexUnitType.Sp, 12);
                        siteNameValue.SetWidth(headerColW3);
                        siteNameValue.SetHeight(headerColH);
                        trRow.AddView(siteNameValue);

                        // Header Cell for spase
                        TextView emptyValue = new TextView(Activity);
                        emptyValue.Text = "";
                        emptyValue.SetWidth(headerColW4);
                        emptyValue.SetHeight(headerColH);
                        trRow.AddView(emptyValue);

                        //// Header Cell for reading 
                        TextView SiteReadingValue = new TextView(Activity);
                        SiteReadingValue.Text = siteReading;
                        SiteReadingValue.SetTextColor(Android.Graphics.Color.ParseColor("#58585A"));
                        SiteReadingValue.Gravity = GravityFlags.Left;
                        SiteReadingValue.SetTextSize(ComplexUnitType.Sp, 12);
                        SiteReadingValue.SetHeight(headerColH);
                        SiteReadingValue.SetWidth(headerColW5);
                        trRow.AddView(SiteReadingValue);
                        //// Header Cell for spase
                        TextView emptyValue1 = new TextView(Activity);
                        emptyValue1.Text = "";
                        emptyValue1.SetWidth(headerColW6);
                        emptyValue1.SetHeight(headerColH);
                        trRow.AddView(emptyValue1);

                        //Adding row to table
                        leaderboardTable.AddView(trRow, i);
                        leaderboardTable.BringToFront();
                    }
                    rootView.FindViewById<RadioButton>(Resource.Id.radioConsumption).Enabled = true;
                    rootView.FindViewById<RadioButton>(Resource.Id.radioReduction).Enabled = true;
                }
                else
                {
                    rootView.FindViewById<TextView>(Resource.Id.txtNoDataAvailable).Visibility = ViewStates.Visible;
                    rootView.FindViewById<ImageView>(Resource.Id.imageLeaderBoardExport).Enabled = false;
                    rootView.FindViewById<TextView>(Resource.Id.txtPortfoliosTitlemat).Visibility = ViewStates.Gone;
                }
                // The rating load runs after both branches, so the rating area refreshes with or
                // without rows. portfolioId must parse as an int; otherwise the FormatException
                // lands in the catch below, which disables export and hides the title.
                objAverageNabersRating = new AveragePortfolioRatingBL();
                LoadAverageNabersRating(int.Parse(portfolioId), dateOfInterest, siteRefNo);
            }
            catch (Exception ex)
            {
                rootView.FindViewById<ImageView>(Resource.Id.imageLeaderBoardExport).Enabled = false;
                rootView.FindViewById<RadioButton>(Resource.Id.radioConsumption).Enabled = true;
                rootView.FindViewById<RadioButton>(Resource.Id.radioReduction).Enabled = true;
                rootView.FindViewById<TextView>(Resource.Id.txtPortfoliosTitlemat).Visibility = ViewStates.Gone;
            }

            // Each bind raises the application's WidgetCount by one until it reaches WidgetNo, and
            // never past it.
            if (((MyApplication)Activity.Application).WidgetCount < ((MyApplication)Activity.Application).WidgetNo)
            {
                ((MyApplication)Activity.Application).WidgetCount = ((MyApplication)Activity.Application).WidgetCount + 1;
            }
        }
        /// <summary>
        /// Unit label passed to the PDF. export_Leaderbord stores entry 0's Value here, and the
        /// download replaces it with a fixed reduction label in savings mode, so a consumption PDF
        /// relies on the popup having filled it first.
        /// </summary>
        private string unitName = string.Empty;
        /// <summary>
        /// Opens the export popup at 70% of the screen width and 80% of its height; a 1080x1920
        /// screen gives 756x1536.
        /// </summary>
        private void export_Leaderbord()
        {
            DisplayMetrics displaymetrics = new DisplayMetrics();
            Activity.WindowManager.DefaultDisplay.GetMetrics(displaymetrics);
            int screenWidth = displaymetrics.WidthPixels;
            int screenHeight = displaymetrics.HeightPixels;

            PopupWindow popup = new PopupWindow(Activity);
            popup.Width = Convert.ToInt16(screenWidth * 0.7);
            popup.Height = Convert.ToInt16(screenHeight * 0.8);

            popup.ContentView = this.popupLayout;
            popup.OutsideTouchable = true;
            popup.Touchable = true;
            var layout = Activity.FindViewById<LinearLayout>(Resource.Id.linearLayout_home);

            // The popup shows the header value with line breaks removed, while unitName keeps the
            // value unchanged.
            if (sitesListForPdf.Count() > 1)
            {
                var val = sitesListForPdf[0].Value;
                StringBuilder str = new StringBuilder(val);
                popupLayout.FindViewById<TextView>(Resource.Id.consumptionvalue).Text = str.Replace("\n", "").ToString();
                unitName = sitesListForPdf[0].Value;
            }
            var listView = popupLayout.FindViewById<ListView>(Resource.Id.PopupListView);
            // Entries whose SiteName is "Site" are left out of the popup list.
            listView.Adapter = new LeaderboardPopupAdapter(Activity, sitesListForPdf.Where(m => m.SiteName != "Site").ToList());

            // Offset from the home layout is 10% of its width and 4% of its height; 1000x800 gives
            // (100, 32).
            popup.ShowAtLocation(layout, GravityFlags.AxisPullAfter, Convert.ToInt16(layout.Width * 0.1), Convert.ToInt16(layout.Height * 0.04));
        }

        /// <summary>
        /// Writes the given rows as a PDF into the public Downloads folder under a timestamped
        /// name, then asks the media scanner to index it. Any exception is shown as a long toast
        /// instead of being thrown.
        /// </summary>
        public void download_LeaderBoardPDF(IList<SiteDataDisplayModel> sitesListForPdf)
        {
            try
            {
                // Create folder for pdf
                string folder_main = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.ToString(), "pdf");
                // A "pdf" folder under the external storage root is ensured here, while the file
                // itself goes to the Downloads folder.
                if (!System.IO.Directory.Exists(folder_main))
                {
                    System.IO.Directory.CreateDirectory(folder_main);
                }

                // File Location and Name 
                Java.Util.Date now = new Java.Util.Date();
                // The yyyy-MM-dd_HH-mm-ss pattern makes file names sort in time order.
                String nowStr = DateFormat.Format("yyyy-MM-dd_HH-mm-ss", now).ToString();
                string folderPath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath;
                // Because every export gets a time-based name, the delete of an existing file below
                // only matters for two exports within the same second.
                string fileName = "LeaderBoard" + nowStr + ".pdf";
                string filePath = System.IO.Path.Combine(folderPath, fileName);

                if (System.IO.File.Exists(filePath))
                {
                    System.IO.File.Delete(filePath);
                }

                if (!System.IO.Directory.Exists(folderPath))
                {
                    System.IO.Directory.CreateDirectory(folderPath);
                }

                string pdfWidget = string.Empty;
                // The mode is read from the radio state at download time, which matches the last
                // binding because BindLeaderboard sets the radios.
                if (rootView.FindViewById<RadioButton>(Resource.Id.radioConsumption).Checked)
                {
                    pdfWidget = "Consumption";
                }
                else
                {
                    pdfWidget = "Savings";
                    unitName = "Reduction (%)";
                }
                // Pdf all page into single document object
                TorreRa.Helpers.OutputInfo[] InfoArray = null;
                // The business layer builds the output documents from the file name, rows, date,
                // mode and unit, plus the portfolio name read from the host, so the Activity must
                // be a HomeActivity.
                InfoArray = objLeaderboardBL.OutputInfoLeaderBoardPDF(fileName, sitesListForPdf, ((HomeActivity)this.Activity).portfolioName, this.dateOfInterest, pdfWidget, unitName);

                System.IO.Stream os = new FileStream(filePath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);

                // Each output document is saved into the same stream in array order.
                for (int i = 0; i < InfoArray.Length; i++)
                {
                    InfoArray[i].Document.Save(os);
                    os.Flush();
                    os.Dispose();
                }

                //Adding pdf file to gallary
                Intent mediaScanIntent = new Intent(Intent.ActionMediaScannerScanFile);
                var file = new Java.IO.File(filePath);
                var contentUri = Android.Net.Uri.FromFile(file);
                mediaScanIntent.SetData(contentUri);
                Activity.SendBroadcast(mediaScanIntent);

                Toast.MakeText(Activity, "Pdf has been saved to MyFiles on this device", ToastLength.Long).Show();
            }
            catch (Exception exe)
            {
                Toast.MakeText(Activity, exe.Message, ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Awaits the average ratings for the portfolio, date and site, then shows energy and water
        /// star rows for whichever ratings have values. The title depends on whether the siteRefNo
        /// field is empty. Any exception hides both rows and the title.
        /// </summary>
        async private void LoadAverageNabersRating(int portfolioId, string dateOfInterest, string siteRefno)
        {
            Decimal[] starArrEnergy;
            Decimal[] starArrWater;
            starArrEnergy = new decimal[5];
            starArrWater = new decimal[6];
            var linearLayoutMainLeaderBoard = rootView.FindViewById<RelativeLayout>(Resource.Id.linearLayoutForLabel);
            try
            {
                var newAvgRating = await objAverageNabersRating.AverageNabersRatingWidgetCall(portfolioId, dateOfInterest, siteRefno);
                averageNabersRatingData = newAvgRating;
                var averageNabersRatingTitle = (TextView)linearLayoutMainLeaderBoard.FindViewById(Resource.Id.txtViewAverageNabersRatingTitle);
                averageNabersRatingTitle.Visibility = ViewStates.Visible;
                if (string.IsNullOrEmpty(siteRefNo))
                {
                    averageNabersRatingTitle.Text = string.Format("Average Portfolio Rating - {0}", DateTime.Parse(dateOfInterest).ToString("MMM yy"));
                }
                else
                {
                    averageNabersRatingTitle.Text = "Current NABERS Rating";
                }
                averageNabersRatingTitle.SetTextColor(Android.Graphics.Color.ParseColor("#58585A"));
                averageNabersRatingTitle.Gravity = GravityFlags.Center;
                averageNabersRatingTitle.SetTypeface(null, TypefaceStyle.Bold);
                averageNabersRatingTitle.SetTextSize(ComplexUnitType.Sp, 12);

                // When both ratings are missing, the average rating row is hidden and the scroll
                // view fills the parent instead of keeping 45% of its height.
                if (!averageNabersRatingData.EnergyRating.HasValue)
                {
                    if (!averageNabersRatingData.WaterRating.HasValue)
                    {
                        var scrollView = rootView.FindViewById<ScrollView>(Resource.Id.scroll1);
                        var table = (FrameLayout)rootView.Parent;
                        var tableRowLeaderboard = rootView.FindViewById<LinearLayout>(Resource.Id.tableRowAvgNabersRating);
                        tableRowLeaderboard.Visibility = ViewStates.Gone;
                        LinearLayout.LayoutParams wd = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                        scrollView.LayoutParameters = wd;
                    }
                }
                if (averageNabersRatingData.EnergyRating.HasValue)
                {
                    var tableRowEnergy = rootView.FindViewById<TableRow>(Resource.Id.tableRowEnergy);
                    var txtEnergy = rootView.FindViewById<TextView>(Resource.Id.txtViewEnergy);
                    tableRowEnergy.Visibility = ViewStates.Visible;
                    txtEnergy.Text = "Energy :";
                    txtEnergy.SetTextSize(ComplexUnitType.Sp, 12);
                    starArrEnergy = objAverageNabersRating.BuildStarArray(Convert.ToDecimal(averageNabersRatingData.EnergyRating), 6);
                    // The "Energy" type makes BindStarRating clear and fill the energy row.
                    BindStarRating(starArrEnergy, "Energy");
                }
                else
                {
                    var tableRowEnergy = rootView.FindViewById<TableRow>(Resource.Id.tableRowEnergy);
                    tableRowEnergy.Visibility = ViewStates.Gone;
                }
                if (averageNabersRatingData.WaterRating.HasValue)
                {
                    var tableRowWater = rootView.FindViewById<TableRow>(Resource.Id.tableRowWater);
                    var txtWater = rootView.FindViewById<TextView>(Resource.Id.txtViewWater);

                    tableRowWater.Visibility = ViewStates.Visible;
                    txtWater.Text = "Water  :";
                    txtWater.SetTextSize(ComplexUnitType.Sp, 12);
                    starArrWater = objAverageNabersRating.BuildStarArray(Convert.ToDecimal(averageNabersRatingData.WaterRating), 6);
                    // Any type other than "Energy" targets the water row, so the empty string
                    // selects water.
                    BindStarRating(starArrWater, "");
                }
                else
                {
                    var tableRowWater = rootView.FindViewById<TableRow>(Resource.Id.tableRowWater);
                    tableRowWater.Visibility = ViewStates.Gone;
                }
                // The whole widget switches to no-data only when both ratings are missing and
                // OnResume had no sites; when sites exist, the table stays visible.
                if (!averageNabersRatingData.WaterRating.HasValue)
                {
                    if (!averageNabersRatingData.EnergyRating.HasValue && !topData)
                    {
                        var table = (FrameLayout)rootView.Parent;
                        rootView.FindViewById(Resource.Id.txtNoDataAvailable).Visibility = ViewStates.Visible;
                        rootView.FindViewById<TableLayout>(Resource.Id.leaderboardTable).Visibility = ViewStates.Gone;
                        rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutAverageNabers).Visibility = ViewStates.Invisible;
                    }

                }

                // Brought to the front so the no-data label is drawn above the table whenever both
                // are visible.
                rootView.FindViewById<TextView>(Resource.Id.txtNoDataAvailable).BringToFront();
            }
            catch
            {
                var tableRowWater = rootView.FindViewById<TableRow>(Resource.Id.tableRowWater);
                var tableRowEnergy = rootView.FindViewById<TableRow>(Resource.Id.tableRowEnergy);
                var averageNabersRatingTitle = (TextView)linearLayoutMainLeaderBoard.FindViewById(Resource.Id.txtViewAverageNabersRatingTitle);
                tableRowWater.Visibility = ViewStates.Gone;
                tableRowEnergy.Visibility = ViewStates.Gone;
                averageNabersRatingTitle.Visibility = ViewStates.Gone;
                return;
            }

        }

        /// <summary>
        /// Clears the target row, then adds one star image per array entry: 1 gives a full star,
        /// 0.5 a grey half star, and any other value a grey star.
        /// </summary>
        private void BindStarRating(Decimal[] starArr, string type)
        {
            if (type == "Energy")
            {
                var tableRow2 = rootView.FindViewById<LinearLayout>(Resource.Id.tableRowEnergyStarRating);
                tableRow2.RemoveAllViews();
            }
            else
            {
                var tableRow2 = rootView.FindViewById<LinearLayout>(Resource.Id.tableRowWaterStarRating);

                tableRow2.RemoveAllViews();
            }



            foreach (Decimal starVal in starArr)
            {
                ImageView starImageView = new ImageView(Activity);
                // Converts 20 dp to pixels and rounds to the nearest pixel: a density of 2.0 gives
                // 40.5, stored as 40, and 1.5 gives 30.5, stored as 30.
                LinearLayout.LayoutParams starlp = new LinearLayout.LayoutParams((int)(20 * Resources.DisplayMetrics.Density + 0.5f), (int)(20 * Resources.DisplayMetrics.Density + 0.5f));
                starImageView.SetPadding(1, 1, 1, 1);
                if (starVal == Convert.ToDecimal(1))
                {
                    starImageView.SetBackgroundResource(Resource.Drawable.Star);
                }
                else if (starVal == Convert.ToDecimal(0.5))
                {
                    starImageView.SetBackgroundResource(Resource.Drawable.StarGreyHalf);
                }
                else
                {
                    starImageView.SetBackgroundResource(Resource.Drawable.StarGrey);
                }
                if (type == "Energy")
                {
                    var tableRow2 = rootView.FindViewById<LinearLayout>(Resource.Id.tableRowEnergyStarRating);
                    tableRow2.AddView(starImageView, starlp);
                }
                else
                {
                    var tableRow2 = rootView.FindViewById<LinearLayout>(Resource.Id.tableRowWaterStarRating);
                    tableRow2.AddView(starImageView, starlp);
                }
            }
        }
    }
}
