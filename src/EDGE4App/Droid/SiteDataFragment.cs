/*
 * Shows a site's data list next to a block of energy and water star ratings, and can save the
 * screen as an image. OnCreateView inflates the layout, creates the two business objects and calls
 * LoadData, which starts two independent async loads that share the inflated view. LoadSiteData
 * fetches the list model and either binds it or shows an empty label, then bumps the application's
 * widget counter and scrolls the parent container to the top. LoadNabersRating fetches the ratings
 * under a progress dialog and turns each rating into a row of star images. dateOfInterest,
 * siteRefNo and portfolioId must be set before the view is created.
 */
using System;
using System.Linq;

using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

using TorreRa.Models;
using TorreRa.AveragePortfolioRating;

using TorreRa.SiteData;
using EDGE4App.Droid.Helpers;

namespace EDGE4App.Droid
{
    public class SiteDataFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Root of the inflated layout; every load and bind method finds its child views through
        /// it, so LoadData can only run after OnCreateView has assigned it.
        /// </summary>
        public View view;
        AveragePortfolioRatingBL objAverageNabersRating;
        AvgPortfolioRating averageNabersRatingData;
        /// <summary>
        /// Latest fetched list model; the save-icon handler reads it to decide whether there is
        /// anything worth saving.
        /// </summary>
        private SiteDataWidgetDisplayModel objSiteDataModel;
        private ListView listview;
        SiteDataBL objSiteDataBL;

        /// <summary>
        /// Passed to both fetches; LoadData overwrites it, so a reload with a new date updates the
        /// stored value too.
        /// </summary>
        public string dateOfInterest { get; set; }
        public string siteRefNo { get; set; }
        public string DefaultName { get; set; }
        public int portfolioId { get; set; }

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            view = inflater.Inflate(Resource.Layout.SiteData, container, false);
            listview = view.FindViewById<ListView>(Resource.Id.lvSiteData);
            // Below Lollipop, the list and the parent widget fragment's main scroll view are
            // handed to Utils.NestedScroll, but only when that parent fragment is found.
            if (Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
            {
                var fragment = FragmentManager.FindFragmentById(Resource.Id.widget_container);
                if (fragment != null)
                    Utils.NestedScroll(((WidgetLayoutFragment)fragment).mainScrollView, listview);
            }

            // Both business objects must exist before LoadData, because both load methods use them
            // straight away.
            objSiteDataBL = new SiteDataBL();
            objAverageNabersRating = new AveragePortfolioRatingBL();
            LoadData(dateOfInterest);

            ImageView imgTopRightIcon = view.FindViewById<ImageView>(Resource.Id.imgTopRightIcon);
            // The save runs only when the list model has at least one row; below API 23 it saves
            // directly, otherwise only when CreateSaveBitmapPermissionAsync returns true.
            imgTopRightIcon.Click += (s, e) =>
            {
                if (this.objSiteDataModel != null && this.objSiteDataModel.siteDataList != null && this.objSiteDataModel.siteDataList.Count > 0)
                {
                    Utils obj = new Utils();
                    if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.M)
                    {
                        obj.CreateSaveBitmapAsync(this.Activity, view, "SiteData");
                    }
                    else
                    {
                        if (obj.CreateSaveBitmapPermissionAsync(this.Activity) == true)
                        {
                            obj.CreateSaveBitmapAsync(this.Activity, view, "SiteData");
                        }
                    }
                }
            };

            return view;
        }

        /// <summary>
        /// Both loads are async void, so LoadData returns once each reaches its first await, and
        /// they finish independently in either order.
        /// </summary>
        public void LoadData(string _dateOfInterest)
        {
            dateOfInterest = _dateOfInterest;
            LoadSiteData();
            LoadNabersRating();
        }

        private async void LoadSiteData()
        {
            try
            {
                // Hidden before the fetch so that a reload which succeeds does not keep a no-data
                // message left over from an earlier empty result.
                view.FindViewById<TextView>(Resource.Id.lblNoSiteDataFound).Visibility = ViewStates.Gone;

                // The host is cast to HomeActivity to read loginId; any exception here or in
                // binding goes to the bare catch, leaving the list unchanged.
                this.objSiteDataModel = await this.objSiteDataBL.ConvertToSiteDisplayModel(siteRefNo, dateOfInterest, ((HomeActivity)this.Activity).loginId);

                // Binding needs a model, a list and at least one entry; a null model or an empty
                // list shows the no-data label instead.
                if (this.objSiteDataModel != null && this.objSiteDataModel.siteDataList != null && this.objSiteDataModel.siteDataList.Count > 0)
                {
                    this.BindData();
                }
                else
                {
                    view.FindViewById<TextView>(Resource.Id.lblNoSiteDataFound).Visibility = ViewStates.Visible;
                }
            }
            catch
            { }

            // After the await the fragment may be detached; with no Activity, the counter and
            // scroll steps are skipped. They run after both success and failure.
            if (this.Activity == null)
            {
                return;
            }
            MyApplication app = this.Activity.Application as MyApplication;
            // The counter only rises while below WidgetNo: with WidgetNo 4, a count of 3 becomes
            // 4, and a count of 4 stays 4.
            if (app.WidgetCount < app.WidgetNo)
            {
                ++app.WidgetCount;
            }

            var fragment = FragmentManager.FindFragmentById(Resource.Id.widget_container);
            if (fragment != null)
            {
                ((WidgetLayoutFragment)fragment).mainScrollView.FullScroll(FocusSearchDirection.Up);
            }
        }

        /// <summary>
        /// Fills the two year headers and gives the adapter a new list built by ToList from the
        /// model's entries.
        /// </summary>
        private void BindData()
        {
            view.FindViewById<TextView>(Resource.Id.hlblYear1).Text = objSiteDataModel.ReferenceYear;
            view.FindViewById<TextView>(Resource.Id.hlblYear2).Text = objSiteDataModel.CurrentYear;

            SiteDataAdapter siteDataAdapter = new SiteDataAdapter(this.Activity, objSiteDataModel.siteDataList.ToList());
            listview.Adapter = siteDataAdapter;
            listview.BringToFront();
        }

        /// <summary>
        /// The dialog blocks touches and back presses, and it is dismissed after the try/catch on
        /// both the success and the failure path.
        /// </summary>
        private async void LoadNabersRating()
        {
            ProgressDialog progressDialog = new ProgressDialog(this.Activity, Android.App.AlertDialog.ThemeTraditional);
            progressDialog.SetMessage("Please wait...");
            progressDialog.SetCancelable(false);
            progressDialog.SetCanceledOnTouchOutside(false);
            progressDialog.Show();
            decimal[] arrEnergyStarRating = new decimal[5];
            decimal[] arrWaterStarRating = new decimal[6];
            try
            {
                view.FindViewById<TextView>(Resource.Id.lblNabersRating).Visibility = ViewStates.Visible;

                this.averageNabersRatingData = await objAverageNabersRating.AverageNabersRatingWidgetCall(portfolioId, dateOfInterest, siteRefNo);
                view.FindViewById<TextView>(Resource.Id.lblNabersRating).Text = String.Format("Current NABERS Rating");
                // The whole ratings block is shown when at least one rating is present; each row
                // is then shown or hidden on its own.
                if (averageNabersRatingData.EnergyRating != null || averageNabersRatingData.WaterRating != null)
                {
                    view.FindViewById<LinearLayout>(Resource.Id.llNabers).Visibility = ViewStates.Visible;
                }
                else
                {
                    view.FindViewById<LinearLayout>(Resource.Id.llNabers).Visibility = ViewStates.Gone;
                }
                if (averageNabersRatingData.EnergyRating != null)
                {
                    view.FindViewById<TableRow>(Resource.Id.tableEnergyRating).Visibility = ViewStates.Visible;
                    view.FindViewById<TextView>(Resource.Id.lblEnergy).Text = "Energy :";
                    // The rating is converted to decimal and passed with 6 to BuildStarArray; each
                    // entry of the result becomes one star image.
                    arrEnergyStarRating = objAverageNabersRating.BuildStarArray(Convert.ToDecimal(averageNabersRatingData.EnergyRating), 6);
                    // Stars from an earlier load are removed first, so a reload replaces the row
                    // instead of appending to it.
                    view.FindViewById<LinearLayout>(Resource.Id.peStar).RemoveAllViews();
                    BindStarRating(arrEnergyStarRating, "Energy");
                }
                else
                {
                    view.FindViewById<TableRow>(Resource.Id.tableEnergyRating).Visibility = ViewStates.Gone;
                }
                if (averageNabersRatingData.WaterRating != null)
                {
                    view.FindViewById<TableRow>(Resource.Id.tableWaterRating).Visibility = ViewStates.Visible;
                    view.FindViewById<TextView>(Resource.Id.lblWater).Text = "Water  :";
                    arrWaterStarRating = objAverageNabersRating.BuildStarArray(Convert.ToDecimal(averageNabersRatingData.WaterRating), 6);
                    view.FindViewById<LinearLayout>(Resource.Id.pWStar).RemoveAllViews();
                    // Any type other than "Energy" sends the stars to the water container, so an
                    // empty string selects water.
                    BindStarRating(arrWaterStarRating, string.Empty);
                }
                else
                {
                    view.FindViewById<TableRow>(Resource.Id.tableWaterRating).Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                // Any failure in the fetch or the binding hides the whole ratings block.
                var msg = ex.Message;
                view.FindViewById<LinearLayout>(Resource.Id.llNabers).Visibility = ViewStates.Gone;
            }
            progressDialog.Dismiss();
        }

        /// <summary>
        /// Adds one square image per array entry: 1.0 gives a full star, 0.5 a half star, and any
        /// other value a blank star. For example, [1, 1, 0.5, 0, 0, 0] gives two full, one half and
        /// three blank stars.
        /// </summary>
        private void BindStarRating(decimal[] starArr, string type)
        {
            string path = string.Empty;
            foreach (decimal d in starArr)
            {
                ImageView im = new ImageView(this.Activity);
                // The side is 20 dp rounded to pixels; at density 2.0 it is 20*2+0.5 = 40.5, which
                // truncates to 40 px, and at density 1.5 it is 30.5, which truncates to 30 px.
                LinearLayout.LayoutParams lp = new LinearLayout.LayoutParams((int)(20 * Resources.DisplayMetrics.Density + 0.5f), (int)(20 * Resources.DisplayMetrics.Density + 0.5f));
                im.SetPadding(1, 1, 1, 1);

                if (d == Convert.ToDecimal(1.0))
                    im.SetBackgroundResource(Resource.Drawable.blackstar20);
                else if (d == Convert.ToDecimal(0.5))
                    im.SetBackgroundResource(Resource.Drawable.halfstar20);
                else
                    im.SetBackgroundResource(Resource.Drawable.blankstar20);

                // The type string chooses which container receives the image.
                if (type == "Energy")
                    view.FindViewById<LinearLayout>(Resource.Id.peStar).AddView(im, lp);
                else
                    view.FindViewById<LinearLayout>(Resource.Id.pWStar).AddView(im, lp);
            }
        }
    }
}
