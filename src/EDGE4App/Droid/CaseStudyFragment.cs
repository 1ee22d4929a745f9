/*
 * Shows the case studies for one portfolio or site, and lets the user download one as a PDF.
 * OnCreateView inflates the layout, wires the export icon and starts LoadDataCaseStudy with rank
 * 1. That method fetches a JSON list of CaseStudyModel rows from the web API. It fills the main
 * table with the rows of the chosen rank and adds a clickable card for the title of every other
 * rank. Clicking a card reloads the screen with that card's rank. The export handler reuses
 * `result` from the last load to pick the file name, fetches the file into the shared
 * `newObjCaseStudy` and hands it to FileSave, which writes it to Downloads and opens it.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using TorreRa;
using TorreRa.Models;
using Android.Views.Animations;

namespace EDGE4App.Droid
{
    public class CaseStudyFragment : Android.Support.V4.App.Fragment
    {        
        /// <summary>
        /// Holds the last API response. Both LoadDataCaseStudy and the export handler overwrite it,
        /// and FileSave reads its first item.
        /// </summary>
        IList<CaseStudyModel> newObjCaseStudy;
        /// <summary>
        /// Sent as portfolioId in both API queries.
        /// </summary>
        public string portfolioId { get; set; }
        /// <summary>
        /// Sent as the time1 parameter in both API queries.
        /// </summary>
        public string dateOfInterest { get; set; }
        /// <summary>
        /// Set to the error text when an API call returns null. It is only stored here and is not
        /// shown by this class.
        /// </summary>
        public string returnMessage = string.Empty;
        public string siteRefNo { get; set; }
        /// <summary>
        /// `result` holds every row of the rank currently shown, and the export handler reads its
        /// file name. `result2` holds the title rows of all other ranks, one for each card.
        /// </summary>
        IList<CaseStudyModel> result, result2;
        /// <summary>
        /// Kept so that the async load, the click handler and the catch block can find views after
        /// OnCreateView has returned.
        /// </summary>
        ViewGroup rootView;
        public override void OnCreate(Bundle savedInstanceState)
        {            
            base.OnCreate(savedInstanceState);            
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // The returned view is the one this fragment keeps and searches for all later views.
            rootView = (ViewGroup)inflater.Inflate(Resource.Layout.fragment_casestudy, container, false);
            var view = inflater.Inflate(Resource.Layout.fragment_casestudy, container, false);
            LinearLayout layoutMoreCaseStudy = (LinearLayout)rootView.FindViewById(Resource.Id.layoutMoreCaseStudy);
            TableLayout tblMainCaseStudy = (TableLayout)rootView.FindViewById(Resource.Id.tblMainCaseStudy);
            HorizontalScrollView horScrollView = (HorizontalScrollView)rootView.FindViewById(Resource.Id.horScrollCaseStudy);
            LinearLayout CaseStudyMainLayout = (LinearLayout)rootView.FindViewById(Resource.Id.layoutCaseStudyMain);
            var vto_hrz = horScrollView.ViewTreeObserver;

            ImageView exportedCaseStudy = (ImageView)rootView.FindViewById(Resource.Id.newscaseStudyImg);
            // Export stays disabled until a load finds data, because the load's success and
            // failure paths switch `Enabled`.
            exportedCaseStudy.Click += new EventHandler(exportCaseStudy_click);


            // Rank 1 is shown first. The method is async void, so the view is returned before the
            // data arrives.
            LoadDataCaseStudy(layoutMoreCaseStudy, tblMainCaseStudy, 1, CaseStudyMainLayout);
            return rootView;
        }

        /// <summary>
        /// `highestNumber` picks which rank fills the main table. `layoutMoreCaseStudy` is the
        /// strip that receives the cards for the other ranks. The same method serves the first load
        /// and every card click, and each call fetches the full list again.
        /// </summary>
        public async void LoadDataCaseStudy(LinearLayout layoutMoreCaseStudy, TableLayout tblMainCaseStudy, int highestNumber, LinearLayout CaseStudyMainLayout)
        {
            try
            {               
                // The query is filled from the fragment's properties, with loginId 2, both flags
                // false and an empty fileName. This is the listing request, as opposed to the
                // download request built by the export handler.
                string ApiUrl = string.Format("api/CaseStudyApi?portfolioId={0}&siteRefNo={1}&loginId={2}&isPortfolio={3}&time1={4}&isCasestudyDownload={5}&fileName=",
                                        this.portfolioId, this.siteRefNo, 2, false, this.dateOfInterest, false);

                WebApiCall api = new WebApiCall();
                var apiResponse = await api.DoApiCall(ApiUrl,false);
                // A null response leaves `newObjCaseStudy` as it was. The check below therefore
                // sees whatever an earlier call left there.
                if (apiResponse != null)
                {   
                    var json = await apiResponse.Content.ReadAsStringAsync();
                    newObjCaseStudy = Newtonsoft.Json.JsonConvert.DeserializeObject<IList<CaseStudyModel>>(json);                   
                }
                else
                {
                    returnMessage = GetText(Resource.String.ErrorMessage);
                }

                // The main layout's height is split 57% to the main table and 43% to each card,
                // and a card text row gets a quarter of the card. For a height of 800 this gives
                // 456, 344 and 86.
                int layoutHeight = Convert.ToInt16(CaseStudyMainLayout.Height * 0.57);
                tblMainCaseStudy.SetMinimumHeight(layoutHeight);
                int popupHeight = Convert.ToInt16(CaseStudyMainLayout.Height * 0.43);
                int textHeight = Convert.ToInt16(popupHeight * 0.25);
                TextView lblWarningMsg = (TextView)CaseStudyMainLayout.FindViewById(Resource.Id.caseStudyWarningMsg);
                // A null or empty list goes to the warning branch at the bottom.
                if (newObjCaseStudy != null && newObjCaseStudy.Count != 0)
                {
                    var gd = new GradientDrawable(GradientDrawable.Orientation.TopBottom, new int[] { Android.Graphics.Color.ParseColor("#FFFFFF"), Android.Graphics.Color.ParseColor("#FFFFFF") });
                    gd.SetGradientCenter(0f, 1f);
                    gd.SetLevel(2);
                    gd.SetStroke(2, Android.Graphics.Color.Gray);
                    // Rows are grouped by HighestRank. Every row of the chosen rank feeds the main
                    // table, while only the "Case Study Title" rows of the other ranks become
                    // cards.
                    result = newObjCaseStudy.Where(x => x.HighestRank == highestNumber).ToList();
                    result2 = newObjCaseStudy.Where(x => x.HighestRank != highestNumber && x.DataFieldName == "Case Study Title").ToList();

                    if (result.Count() != 0)
                    {
                        // The table is cleared first, so reloading for another rank replaces its
                        // rows instead of adding to them.
                        tblMainCaseStudy.RemoveAllViews();
                        List<CaseStudyModel> lstNewList = result.Where(x => x.DataFieldName == "Case Study Title").ToList();
                        string newTitleName = string.Empty;
                        if (lstNewList.Count > 0)
                        {
                            // Only the first title row of the rank is used for the heading and the
                            // site name.
                            newTitleName = lstNewList.FirstOrDefault().DataFieldValue;
                        }
                        List<CaseStudyModel> caseStudiesWithoutTitle = result.Where(x => x.DataFieldName != "Case Study Title").ToList();

                        // If the rank has only a title row, this loop does not run and the table
                        // stays empty. The header rows are added only on the first pass.
                        for (int i = 0; i < caseStudiesWithoutTitle.Count; i++)
                        {
                            if (i == 0)
                            {                               
                                TableRow nRow = new TableRow(Activity);
                                TableRow mimageRow = new TableRow(Activity);
                                TableRow mRow = new TableRow(Activity);
                                nRow.SetBackgroundColor(Android.Graphics.Color.ParseColor("#F1EFF0"));                               
                                var tvnew = new TextView(Activity);
                                tvnew.Text = newTitleName;
                                tvnew.SetTextColor(Android.Graphics.Color.ParseColor("#4B4B4B"));
                                tvnew.SetTextSize(Android.Util.ComplexUnitType.Sp, 12);
                                tvnew.SetMinimumHeight(Convert.ToInt16(layoutHeight * 0.2));
                                tvnew.SetPadding(4,0, 0, 0);
                                tvnew.Gravity = GravityFlags.CenterVertical;
                                TextView estSavings = new TextView(Activity);
                                estSavings.Text = "Estimated Savings";
                                estSavings.SetTextColor(Android.Graphics.Color.ParseColor("#4B4B4B"));
                                estSavings.SetPadding(4, 0, 0, 0);
                                TextView newsiteName = new TextView(Activity);
                                newsiteName.Text = (lstNewList.Count > 0) ? lstNewList.FirstOrDefault().siteName : "";
                                newsiteName.SetTextColor(Android.Graphics.Color.ParseColor("#4B4B4B"));
                                newsiteName.SetPadding(4, 0, 0, 0);
                                nRow.AddView(tvnew);
                                mRow.AddView(estSavings);
                                mimageRow.AddView(newsiteName);
                                // The fixed order is site name at index 0, title at 1 and the
                                // "Estimated Savings" label at 2. Field rows follow at i + 3, so
                                // four fields fill rows 3 to 6.
                                tblMainCaseStudy.AddView(mimageRow,0);
                                tblMainCaseStudy.AddView(nRow, 1);
                                tblMainCaseStudy.AddView(mRow, 2);
                            }
                            TableRow content = new TableRow(Activity);
                            TableRow.LayoutParams tParama = new TableRow.LayoutParams(-1, -2);
                            tParama.Gravity = GravityFlags.CenterVertical;
                            var tv = new TextView(Activity);

                            // The unit is placed before the value when UnitTypeId is 2000. It is
                            // left out when UnitTypeId is 3006, and every other type gets the
                            // value followed by the unit.
                            if (caseStudiesWithoutTitle[i].UnitTypeId == 2000)
                            {
                                tv.Text = caseStudiesWithoutTitle[i].Unit + " " + caseStudiesWithoutTitle[i].DataFieldValue;
                            }
                            else if (caseStudiesWithoutTitle[i].UnitTypeId != 3006)
                            {
                                tv.Text = caseStudiesWithoutTitle[i].DataFieldValue + " " + caseStudiesWithoutTitle[i].Unit;
                            }
                            else
                            {
                                tv.Text = caseStudiesWithoutTitle[i].DataFieldValue;
                            }
                            // The field row is as wide as the table measured at this point.
                            tv.SetWidth(tblMainCaseStudy.Width);
                            tv.SetTextColor(Android.Graphics.Color.ParseColor("#58585A"));
                            tv.SetTextSize(Android.Util.ComplexUnitType.Sp, 12);
                            tv.LayoutParameters = tParama;
                            tv.SetPadding(4, 0, 0, 0);
                            content.SetBackgroundColor(Android.Graphics.Color.ParseColor("#F1EFF0"));
                            content.AddView(tv);

                            tblMainCaseStudy.AddView(content, i + 3);
                        }

                        if (result2.Count() != 0)
                        {
                            // The strip is cleared, so a reload does not add the cards a second
                            // time.
                            layoutMoreCaseStudy.RemoveAllViews();
                            for (int i = 0; i < result2.Count(); i++)
                            {
                                TableLayout table = new TableLayout(Activity);
                                table.SetMinimumHeight(popupHeight);
                                table.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.White));
                                TableRow rowImage = new TableRow(Activity);
                                table.Click += new EventHandler(CaseStudyChange_Click);
                                // The view Id carries the card's rank, and CaseStudyChange_Click
                                // reads it back to reload. `.Value` throws if HighestRank is null,
                                // which lands in the catch block.
                                table.Id = result2[i].HighestRank.Value;
                                TableRow rowImageTable = new TableRow(Activity);
                                TextView siteName = new TextView(Activity);
                                siteName.Text = result2[i].siteName;
                                siteName.SetTextColor(Android.Graphics.Color.ParseColor("#58585A"));
                                siteName.SetTextSize(Android.Util.ComplexUnitType.Sp, 12);
                                siteName.SetPadding(4, 0, 4, 4);
                                TableRow.LayoutParams lp1 = new TableRow.LayoutParams(CaseStudyMainLayout.Width, ViewGroup.LayoutParams.WrapContent);
                                siteName.LayoutParameters = lp1;
                                siteName.SetHeight(textHeight);
                                rowImage.AddView(siteName);

                                TextView newtv = new TextView(Activity);
                                newtv.Text = result2[i].DataFieldValue;
                                newtv.SetTextColor(Android.Graphics.Color.ParseColor("#58585A"));
                                newtv.SetTextSize(Android.Util.ComplexUnitType.Sp, 12);
                                newtv.SetPadding(4, 0, 4, 4);
                                TableRow.LayoutParams lp = new TableRow.LayoutParams(CaseStudyMainLayout.Width, ViewGroup.LayoutParams.WrapContent);
                                newtv.LayoutParameters = lp;
                                // Without a site reference, a card shows the site name above the
                                // title, each row textHeight tall. With one, the card shows only
                                // the title, centred at half the card height.
                                if (string.IsNullOrEmpty(siteRefNo))
                                {
                                    table.AddView(rowImage, 0);
                                    rowImageTable.AddView(newtv);
                                    newtv.SetHeight(textHeight);
                                    table.AddView(rowImageTable, 1);
                                }
                                else
                                {
                                    // This writes over the method's local `textHeight`, so every
                                    // later card in the same call also uses half the card height.
                                    textHeight = Convert.ToInt16(popupHeight * 0.5);
                                    newtv.SetHeight(textHeight);                                
                                    newtv.TextAlignment = TextAlignment.Center;               
                                    rowImageTable.AddView(newtv);
                                    table.AddView(rowImageTable,0);

                                }
                                Space spa = new Space(Activity);
                                // A 6-wide Space is added after each card to separate the cards
                                // horizontally.
                                LinearLayout.LayoutParams lnParams = new LinearLayout.LayoutParams(6, table.Height);
                                layoutMoreCaseStudy.AddView(table);
                                layoutMoreCaseStudy.AddView(spa, lnParams);

                            }
                            HorizontalScrollView scrollViewImage = (HorizontalScrollView)CaseStudyMainLayout.FindViewById(Resource.Id.horScrollCaseStudy);
                            // The strip is scrolled back to its first card after it has been
                            // rebuilt.
                            scrollViewImage.FullScroll(FocusSearchDirection.Left);
                            View rennerenImage = rootView.FindViewById<ImageView>(Resource.Id.rennerenImg);
                            rennerenImage.Visibility = ViewStates.Visible;
                            var rotateAnimation = AnimationUtils.LoadAnimation(Activity, Resource.Animation.renneren_animation);
                            rennerenImage.StartAnimation(rotateAnimation);
                            // The animated image is shown, animated and hidden again after 500 ms.
                            rennerenImage.PostDelayed(() => rennerenImage.Visibility = ViewStates.Invisible, 500);
                        }
                        else
                        {
                            // With no other ranks, the spacer and branding area are hidden and the
                            // table takes at least the full root height.
                            Space space = (Space)rootView.FindViewById(Resource.Id.spacer);
                            space.Visibility = ViewStates.Gone;

                            RelativeLayout imgBrandRelative = rootView.FindViewById<RelativeLayout>(Resource.Id.caseBrandRelative);
                            imgBrandRelative.Visibility = ViewStates.Gone;
                            tblMainCaseStudy.SetMinimumHeight(rootView.Height);
                        }

                    }


                    // The warning is hidden and export is enabled whenever data was found, even if
                    // the chosen rank matched no rows.
                    lblWarningMsg.Visibility = ViewStates.Invisible;
                    ImageView newsexportImage = (ImageView)rootView.FindViewById(Resource.Id.newscaseStudyImg);
                    newsexportImage.Enabled = true;                   
                }
                else
                {                   
                    // No data shows the centred warning on a white background, disables export and
                    // hides the branding area.
                    CaseStudyMainLayout.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.White));

                    layoutMoreCaseStudy.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.White));
                    lblWarningMsg.Visibility = ViewStates.Visible;
                    CaseStudyMainLayout.SetHorizontalGravity(GravityFlags.CenterHorizontal);
                    lblWarningMsg.Gravity = GravityFlags.Center;
                    ImageView exportButton = (ImageView)rootView.FindViewById(Resource.Id.newscaseStudyImg);
                    exportButton.Enabled = false;
                    RelativeLayout imgBrandRelative = rootView.FindViewById<RelativeLayout>(Resource.Id.caseBrandRelative);
                    imgBrandRelative.Visibility = ViewStates.Gone;
                }
            }
            catch(System.Exception e)
            {
                // Any exception, including a network failure or malformed JSON, disables export
                // and shows a long toast.
                ImageView exportButton = (ImageView)rootView.FindViewById(Resource.Id.newscaseStudyImg);
                exportButton.Enabled = false;
                Toast.MakeText(rootView.Context, rootView.Context.GetText(Resource.String.ErrorMessage), ToastLength.Long).Show();
            }

            // The continuation can run after the fragment has been detached. Then Activity is null
            // and the counter update is skipped.
            if (Activity == null)
            {
                return;
            }

            // The shared counter on the application object is raised by one for each finished
            // load, including failed ones. It is capped at WidgetNo.
            if ((Activity.Application as MyApplication).WidgetCount < (Activity.Application as MyApplication).WidgetNo)
            {
                (Activity.Application as MyApplication).WidgetCount = (Activity.Application as MyApplication).WidgetCount + 1;
            }
        }

        /// <summary>
        /// The sender is a card built in LoadDataCaseStudy, whose Id is its rank. Its parent is the
        /// card strip, which is passed back as the strip to rebuild.
        /// </summary>
        void CaseStudyChange_Click(object sender, EventArgs e)
        {
            View v = sender as TableLayout;
            int position = v.Id;
            LinearLayout parent = (LinearLayout)v.Parent;
            dynamic tag = v.GetTag(position);
            LinearLayout middle = rootView.FindViewById<LinearLayout>(Resource.Id.layoutCaseStudyMain);
            TableLayout tblMainCaseStudy = (TableLayout)rootView.FindViewById(Resource.Id.tblMainCaseStudy); 
            LoadDataCaseStudy(parent, tblMainCaseStudy, position, middle);
        }


        /// <summary>
        /// The download request sends an empty siteRefNo, both flags true and the file name of the
        /// rank currently shown. Its response replaces `newObjCaseStudy`, and FileSave reads it
        /// from there.
        /// </summary>
        async void exportCaseStudy_click(object sender, EventArgs e)
        {
            try
            {
                string fileName = "";
                if (result.Count().ToString() != null)
                {
                     fileName = result.FirstOrDefault().caseStudyFileName;
                }
                string ApiUrl = string.Format("api/CaseStudyApi?portfolioId={0}&siteRefNo={1}&loginId={2}&isPortfolio={3}&time1={4}&isCasestudyDownload={5}&fileName={6}",
                                           this.portfolioId, "", 2, true, this.dateOfInterest, true, fileName);

                WebApiCall api = new WebApiCall();
                var apiResponse = await api.DoApiCall(ApiUrl, false);
                if (apiResponse != null)
                {                    
                        var json = await apiResponse.Content.ReadAsStringAsync();
                        newObjCaseStudy = Newtonsoft.Json.JsonConvert.DeserializeObject<IList<CaseStudyModel>>(json);                    
                }
                else
                {
                    returnMessage = GetText(Resource.String.ErrorMessage);
                }
                if (newObjCaseStudy != null && newObjCaseStudy.Count != 0)
                {
                    EDGE4App.Droid.Helpers.Utils utils = new Helpers.Utils();
                    var currentapiVersion = Build.VERSION.SdkInt;
                    // Below Android 6.0 the file is saved directly. From 6.0 up it is saved only
                    // when the helper reports that the storage permission is granted.
                    if (currentapiVersion < BuildVersionCodes.M)
                        FileSave();
                    else
                    {
                        if (utils.CreateSaveBitmapPermissionAsync(Activity))
                            FileSave();

                    }
                }
            }
            catch (System.Exception ex)
            {
                // Every failure ends here, and the user sees nothing.
                var exc = ex.Message;
            }
        }

        void FileSave()
        {
            // Uses the bytes and display name of the first item returned by the download request.
            var byteArray = newObjCaseStudy.FirstOrDefault().fileContent;
            var filename = newObjCaseStudy.FirstOrDefault().fileDisplayName;
           
            Java.Util.Date currentDate = new Java.Util.Date();
            // The file goes to the shared public Downloads directory, which is created if it is
            // missing.
            var myDir = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath;
                       
            if (!Directory.Exists(myDir))
            {
                Directory.CreateDirectory(myDir);
            }
            Java.IO.File targetFile = new Java.IO.File(myDir, filename);
            string baseDirPath = new Java.IO.File(myDir).CanonicalPath;
            // The resolved path must lie under the Downloads directory. A display name such as
            // "../x.pdf" resolves outside it, so the method returns without writing anything.
            if (!targetFile.CanonicalPath.StartsWith(baseDirPath + Java.IO.File.Separator, StringComparison.Ordinal))
            {
                return;
            }
            // Any existing file with the same name is overwritten. The finally block closes the
            // stream even if the write throws.
            Java.IO.OutputStream stream = new Java.IO.FileOutputStream(targetFile);
            try
            {
                stream.Write(byteArray);
            }
            finally
            {
                stream.Close();
            }
            Android.Net.Uri docUri = Android.Net.Uri.FromFile(targetFile);
            Android.Content.Intent intent = new Android.Content.Intent(Intent.ActionView);
            intent.SetFlags(ActivityFlags.ClearTop);
            intent.SetDataAndType(docUri, "application/pdf");
            try
            {               
                StartActivity(intent);
            }
            catch (ActivityNotFoundException e)
            {               
            }
        }
    }
}
