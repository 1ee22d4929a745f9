/*
 * Shows a savings doughnut chart, with a horizontal strip of selectable sub-charts, inside a
 * dashboard fragment. OnCreateView inflates the layout and, when a portfolio id is set, calls
 * LoadSavingsWidget, which fetches the widget data and fills the header, strip and chart. Tapping
 * the chart or a strip tile records the chosen chart id in DoughnutId and pushes it to the
 * weather, MARS and portfolio fragments. The fields savingChartWidgetData and pieChartResults are
 * set during a load and read later by the enlarged popup and the strip handlers, so a load must
 * finish before those views are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using TorreRa.Models;
using TorreRa.CommonBL;
using TorreRa.SavingsChart;
using Android.Graphics;
using Com.Telerik.Widget.Chart.Visualization.PieChart; //Import Pie chart in Android project
using Com.Telerik.Widget.Chart.Visualization.Behaviors;
using Com.Telerik.Widget.Chart.Engine.Databinding;
using Com.Telerik.Widget.Primitives.Legend;
using EDGE4App.Droid.Helpers;
using Com.Telerik.Widget.Chart.Engine.DataPoints;

namespace EDGE4App.Droid
{
    public class PieChartFragment : Android.Support.V4.App.Fragment
    {
        #region Variables
        /// <summary>
        /// Copied from HomeActivity in OnCreateView and passed to every data request.
        /// </summary>
        public int loginId;
        SavingsWidgetBL SavingsWidgetBL;
        /// <summary>
        /// Result of the last load; ImageView_Click checks it for null before opening the popup.
        /// </summary>
        SavingsWidgetDisplayModel savingChartWidgetData;
        public View view;
        /// <summary>
        /// The enlarged-chart popup dialog built by ShowInputDialog.
        /// </summary>
        AlertDialog SimpleFieldEdit = null;
        ImageView imageView;
        ImageView imagePopupView;
        /// <summary>
        /// Root of the popup layout, kept so the download handler can render it to an image.
        /// </summary>
        View layoutPopUp;
        /// <summary>
        /// Tooltip of the inline chart; the popup and strip handlers close it so it does not stay
        /// open over other views.
        /// </summary>
        public ChartTooltipBehavior tooltipBehavior;

        public string portfolioId { get; set; }
        public string dateOfInterest { get; set; }
        public string siteRefNo { get; set; }
        public string DefaultName { get; set; }
        public int Position { get; set; }
        /// <summary>
        /// Last chart id sent to the other fragments; 0 means none, so the next tap on any chart id
        /// sends it again.
        /// </summary>
        public int DoughnutId = 0;
        CommonBL objCommonBL;
        /// <summary>
        /// Slices with non-negative values, rebuilt by InitData on each load and shared by the
        /// inline chart and the popup.
        /// </summary>
        public Java.Util.ArrayList pieChartResults;
        #endregion

        #region Constructor
        /// <summary>
        /// Adds nothing to the base behaviour; setup happens in OnCreateView.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Inflates the layout, starts the first load when portfolioId is set, and wires the popup
        /// icon and the title label.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            view = inflater.Inflate(Resource.Layout.pie_chart_fragment, container, false);

            // With no portfolio id no data is loaded, so savingChartWidgetData stays null and the
            // popup icon does nothing.
            if (!string.IsNullOrEmpty(portfolioId))
            {
                // Load Pie Chart data is pass from Dashboard page
                SavingsWidgetBL = new SavingsWidgetBL();
                objCommonBL = new CommonBL();
                // Assumes the hosting activity is a HomeActivity; any other host makes this cast
                // yield null and throw.
                loginId = (Activity as HomeActivity).loginId;

                // Chart id 0 is passed for the first load, before any chart has been selected.
                LoadSavingsWidget(0, dateOfInterest);
            }

            imageView = (ImageView)view.FindViewById(Resource.Id.image_view);
            imageView.Click += ImageView_Click;

            TextView txtImportDetails = (TextView)view.FindViewById(Resource.Id.text_import_details);
            // Tapping the title label shows a short toast anchored under the label rather than at
            // the default toast position.
            txtImportDetails.Click += delegate
            {
                Toast Label = Toast.MakeText(Activity, "Moving Annual Total", ToastLength.Short);
                View view = Label.View;
                TextView toastMessage = (TextView)view.FindViewById(Android.Resource.Id.Message);
                toastMessage.SetTextColor(Color.ParseColor("#000000"));
                toastMessage.TextSize = 14;
                view.SetBackgroundColor(Color.ParseColor("#cccccc"));
                var posX = txtImportDetails.Left;
                int[] location = new int[2];
                // GetLocationOnScreen fills the array with the label's x and y in screen pixels.
                txtImportDetails.GetLocationOnScreen(location);
                // Shifts the toast 20 pixels below the label's top; for a label at (40, 300) the
                // toast is placed at (40, 320).
                Label.SetGravity(GravityFlags.Left | GravityFlags.Top, location[0], location[1] + 20);
                Label.Show();
            };
            return view;
        }
        #endregion

        #region Load Pie Chart
        /// <summary>
        /// Loads the widget for a chart id and rebuilds the header, strip and doughnut; it is
        /// called on first display and again from station_click for each tapped tile.
        /// </summary>
        public async void LoadSavingsWidget(int donutChartId, string _dateOfInterest)
        {
            dateOfInterest = _dateOfInterest;
            // A dialog that cannot be cancelled by touch or back blocks input until both the
            // success and the failure paths dismiss it at the end.
            var progressDialog = new ProgressDialog(Activity, AlertDialog.ThemeTraditional);
            progressDialog.SetMessage("Please wait...");
            progressDialog.SetCancelable(false);
            progressDialog.SetCanceledOnTouchOutside(false);
            progressDialog.Show();
            try
            {
                // No site reference means portfolio-level data; otherwise the site-level query is
                // used with the same arguments.
                if (string.IsNullOrEmpty(siteRefNo))
                {
                    savingChartWidgetData = await SavingsWidgetBL.ConvertToSavingsWidgetObject(portfolioId, dateOfInterest, loginId, siteRefNo, donutChartId);
                }
                else
                {
                    savingChartWidgetData = await SavingsWidgetBL.ConvertToSavingsWidgetObjectSiteLevel(portfolioId, dateOfInterest, loginId, siteRefNo, donutChartId);
                }

                view.FindViewById<TextView>(Resource.Id.then_pcsavings_message).Visibility = ViewStates.Invisible;
                view.FindViewById<RelativeLayout>(Resource.Id.card_view).Visibility = ViewStates.Visible;
                // DefaultName is shown first and replaced below by the server header when data is
                // available; a null DefaultName throws here and lands in the catch.
                view.FindViewById<TextView>(Resource.Id.text_lbl_dsavings_main_header).Text = DefaultName.ToUpper();
                if (savingChartWidgetData.IsDataAvailable)
                {
                    imageView.Enabled = true;
                    view.FindViewById<TextView>(Resource.Id.text_import_details).Visibility = ViewStates.Visible;
                    (view.FindViewById(Resource.Id.text_import_details) as TextView).Enabled = true;
                    (view.FindViewById(Resource.Id.text_lbl_dsavings_main_header) as TextView).Text = savingChartWidgetData.topGridData.HeaderLabel.ToUpper();
                    (view.FindViewById(Resource.Id.text_import_details) as TextView).Text = savingChartWidgetData.topGridData.DonutChartTitle;
                    // The title label stays clickable, showing its toast, only when the chart
                    // title contains "MAT".
                    if (savingChartWidgetData.topGridData.DonutChartTitle.Contains("MAT"))
                    {
                        (view.FindViewById(Resource.Id.text_import_details) as TextView).Enabled = true;
                    }
                    else
                    {
                        (view.FindViewById(Resource.Id.text_import_details) as TextView).Enabled = false;
                    }

                    LinearLayout linearLayout = (LinearLayout)view.FindViewById(Resource.Id.ll_pie);
                    LinearLayout lmain = (LinearLayout)view.FindViewById(Resource.Id.ll_main);
                    // With no sub-charts the strip area and footer spacer are hidden instead of
                    // being filled.
                    if (savingChartWidgetData.scrollgridList.Count > 0)
                    {
                        view.FindViewById<HorizontalScrollView>(Resource.Id.linearLayoutHor).Visibility = ViewStates.Visible;
                        LoadSubPieData(lmain, linearLayout, savingChartWidgetData.scrollgridList);
                    }
                    else
                    {
                        view.FindViewById<RelativeLayout>(Resource.Id.dsavings_PieChart_Relative_Layout).Visibility = ViewStates.Gone;
                        view.FindViewById<Space>(Resource.Id.empty_spacer_footer).Visibility = ViewStates.Gone;
                    }

                    RelativeLayout chartHolder = (RelativeLayout)view.FindViewById(Resource.Id.card_view);
                    // card_view is cleared so a reload replaces the previous chart instead of
                    // stacking a second one.
                    chartHolder.RemoveAllViews();
                    //Load PieChart
                    if (!InitData(savingChartWidgetData.topGridData.savingsChartSeries))
                    {
                        var converter = new DashboardConverter();
                        // Inside this block the local name view refers to the new chart, not the
                        // fragment's root view field.
                        RadPieChartView view = new RadPieChartView(Activity);
                        view.DestroyDrawingCache();
                        // The tap handler reads the setup id when tapped, so it uses the data of
                        // the load that built this chart.
                        view.Click += delegate
                        {
                            // save clicked pie chart coldefinitionid
                            if (string.IsNullOrEmpty(siteRefNo))
                            {
                                donutChartId = savingChartWidgetData.topGridData.DonutChartSetupID;
                                // The DoughnutId check skips refreshing the other fragments when
                                // the same chart is tapped twice in a row; with no network nothing
                                // is refreshed.
                                if (Helpers.Utils.IsNetworkAvailable && DoughnutId != donutChartId)
                                {
                                    DoughnutId = donutChartId;
                                    RefreshWeather(savingChartWidgetData.topGridData.DonutChartSetupID);
                                    RefreshMARS(savingChartWidgetData.topGridData.DonutChartSetupID);
                                    RefreshPortfolio(savingChartWidgetData.topGridData.DonutChartSetupID);
                                }
                            }
                        };
                        // The chart's Tag stores the setup id of the chart it shows.
                        view.Tag = savingChartWidgetData.topGridData.DonutChartSetupID;
                        new DoughnutSeries();
                        // Slice sizes come from SectionValue, rounded to two places by the
                        // binding.
                        converter.ValueBinding = new PieChartResulttDataBinding("SectionValue");
                        converter.Data = pieChartResults;
                        // An inner radius factor of 0.6 leaves a hole of 60% of the radius, giving
                        // the doughnut shape.
                        converter.InnerRadiusFactor = 0.6f;
                        // Sums every series value, including negative ones that InitData dropped;
                        // for values 5, -2 and 3 the total is 6 while the slices add up to 8.
                        var totalValue = savingChartWidgetData.topGridData.savingsChartSeries.Select(p => p.SectionValue).Sum();
                        var colorList = Resources.GetIntArray(Resource.Array.pastelsarray);
                        List<SliceStyle> sliceStyles = new List<SliceStyle>();
                        // Colours are matched to slices by index, so the pastels array needs at
                        // least one entry per slice; an extra slice would throw and fall into the
                        // catch.
                        for (int i = 0; i < pieChartResults.Size(); i++)
                        {
                            SliceStyle sliceStyle = new SliceStyle();
                            sliceStyle.FillColor = (colorList[i]);
                            sliceStyles.Add(sliceStyle);
                        }
                        converter.SliceStyles = (sliceStyles);
                        //ChartTooltipBehavior
                        var lApp = this.Activity.Application as MyApplication;
                        tooltipBehavior = new ChartTooltipBehavior(Activity);
                        // The tooltip adapter gets the total so it can relate each slice to the
                        // whole.
                        tooltipBehavior.SetContentAdapter(new Helpers.ContentAdapter(Activity, totalValue));
                        // Default tooltip styling is turned off so the adapter's own view is used
                        // as is.
                        tooltipBehavior.ApplyDefaultStyles = false;
                        view.Behaviors.Add(tooltipBehavior);
                        view.Series.Add(converter);
                        var layout1Params = new Android.Widget.RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent,
                                                                                           ViewGroup.LayoutParams.WrapContent);
                        chartHolder.AddView(view, layout1Params);
                    }
                    else
                    {
                        // Here view is again the fragment's root, since the chart local exists
                        // only inside the if block.
                        view.FindViewById<TextView>(Resource.Id.then_pcsavings_message).Visibility = ViewStates.Visible;
                        view.FindViewById<TextView>(Resource.Id.then_pcsavings_message).Text = "No Data Available";
                        imageView.Enabled = false;
                    }
                }
                else
                {
                    // No data disables the popup icon and title and hides the strip, footer spacer
                    // and title label.
                    imageView.Enabled = false;
                    (view.FindViewById(Resource.Id.text_import_details) as TextView).Enabled = false;
                    view.FindViewById<TextView>(Resource.Id.then_pcsavings_message).Visibility = ViewStates.Visible;
                    view.FindViewById<TextView>(Resource.Id.then_pcsavings_message).Text = "No Data Available";
                    view.FindViewById<RelativeLayout>(Resource.Id.dsavings_PieChart_Relative_Layout).Visibility = ViewStates.Gone;
                    view.FindViewById<Space>(Resource.Id.empty_spacer_footer).Visibility = ViewStates.Gone;
                    view.FindViewById<TextView>(Resource.Id.text_import_details).Visibility = ViewStates.Gone;
                }
            }
            catch (System.Exception ex)
            {
                imageView.Enabled = false;
                (view.FindViewById(Resource.Id.text_import_details) as TextView).Enabled = false;
                view.FindViewById<TextView>(Resource.Id.text_import_details).Visibility = ViewStates.Gone;
                string msg = ex.Message;
                view.FindViewById<HorizontalScrollView>(Resource.Id.linearLayoutHor).Visibility = ViewStates.Gone;
            }
            // The fragment may have been detached while awaiting; without an activity, the
            // application counter cannot be reached, so only the dialog is closed.
            if (Activity == null)
            {
                progressDialog.Dismiss();
                return;
            }
            // Counts finished widget loads up to WidgetNo; with WidgetNo 4 a count of 3 becomes 4,
            // and at 4 it stays.
            if ((Activity.Application as MyApplication).WidgetCount < (Activity.Application as MyApplication).WidgetNo)
            {
                (Activity.Application as MyApplication).WidgetCount++;
            }
            progressDialog.Dismiss();
        }

        /// <summary>
        /// Pushes the chosen chart id to the fragment tagged "WEATHER" and reloads it for the
        /// current date.
        /// </summary>
        private void RefreshWeather(int donutChartId)
        {
            try
            {
                Android.Support.V4.App.Fragment fragment = this.FragmentManager.FindFragmentByTag("WEATHER");

                if (fragment != null)
                {
                    WeatherWidget wFragment = (WeatherWidget)fragment;
                    wFragment.DonutChartId = donutChartId;
                    // Clearing the previous station number makes the weather fragment treat the
                    // next load as a new station.
                    wFragment.prevWeatherStationNumber = "";
                    wFragment.LoadData(dateOfInterest);
                }
            }
            catch
            {
                // Resetting to 0 makes the next tap on this chart try the refresh again.
                DoughnutId = 0;
            }
        }

        /// <summary>
        /// Asks the fragment tagged "MARS" to refresh its summary for the chosen chart, marking the
        /// source as "Pie".
        /// </summary>
        private void RefreshMARS(int donutChartId)
        {
            try
            {
                Android.Support.V4.App.Fragment fragment = this.FragmentManager.FindFragmentByTag("MARS");
                if (fragment != null)
                {
                    MarsSummaryFragment frg = (MarsSummaryFragment)fragment;
                    frg.RefreshMARSSummary(donutChartId,"Pie");
                }
            }
            catch
            {
                // Same reset as in RefreshWeather, so a failed refresh is retried on the next tap.
                DoughnutId = 0;
            }
           
        }
        /// <summary>
        /// Refreshes the portfolio graph in graphPortfolioContainer for the chosen chart, if that
        /// fragment is present.
        /// </summary>
        private void RefreshPortfolio(int donutChartId)
        {
            try
            {
                EDGE4App.Droid.PortfolioGraphFragment frg =
                (EDGE4App.Droid.PortfolioGraphFragment)this.FragmentManager.FindFragmentById(Resource.Id.graphPortfolioContainer);
                if (frg != null)
                {
                    frg.RefreshPortfolioGraphFromPieChartClick(donutChartId);
                }
            }
            catch
            {
                DoughnutId = 0;
            }
           
        }
        #endregion

        #region Image View Pop Up
        /// <summary>
        /// Closes any open tooltip first, then opens the popup only when loaded data reports itself
        /// as available.
        /// </summary>
        private void ImageView_Click(object sender, EventArgs e)
        {
            if (tooltipBehavior != null)
                tooltipBehavior.Close();
            if (savingChartWidgetData != null)
            {
                if (savingChartWidgetData.IsDataAvailable)
                {
                    ShowInputDialog();
                }
            }

        }

        /// <summary>
        /// Builds the enlarged popup: a second doughnut from the same pieChartResults, a legend
        /// list sorted by value, and a download icon; any exception is swallowed and no popup is
        /// shown.
        /// </summary>
        private void ShowInputDialog()
        {
            try
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
                layoutPopUp = Activity.LayoutInflater.Inflate(Resource.Layout.pie_chart_popup, null);
                (layoutPopUp.FindViewById(Resource.Id.text_PopUp_lbl_dsavings_main_header) as TextView).Text = savingChartWidgetData.topGridData.HeaderLabel.ToUpper();
                (layoutPopUp.FindViewById(Resource.Id.text_PopUp_dsavings_main_header) as TextView).Text = savingChartWidgetData.topGridData.DonutChartTitle;
                imagePopupView = (ImageView)layoutPopUp.FindViewById(Resource.Id.imageDownload_view);
                // The handler is removed again in DismissEvent so that reopening the popup does
                // not pile up handlers.
                imagePopupView.Click += ImageViewDownload_Click;
                var converter = new DashboardConverter();
                var pieChartView = new RadPieChartView(this.Activity);
                var legendView = new RadLegendView(this.Activity);
                // Linking the legend to the chart lets the legend take its titles from
                // DashboardConverter.GetLegendTitle.
                legendView.LegendProvider = pieChartView; //Pie chart view binded with legend view
                converter.ValueBinding = new PieChartResulttDataBinding("SectionValue");
                converter.Data = pieChartResults;
                converter.InnerRadiusFactor = 0.6f;
                var totalValue = savingChartWidgetData.topGridData.savingsChartSeries.Select(p => p.SectionValue).Sum();
                var color = Resources.GetIntArray(Resource.Array.pastelsarray);
                // The string colour array runs parallel to the integer array, so legend row i
                // shows the same colour as slice i.
                var stringsColor = Resources.GetStringArray(Resource.Array.pastelsstringarray);
                List<SliceStyle> sliceStyles = new List<SliceStyle>();
                for (int i = 0; i < pieChartResults.Size(); i++)
                {
                    var sliceStyle = new SliceStyle();
                    sliceStyle.FillColor = (color[i]);
                    sliceStyles.Add(sliceStyle);
                }
                converter.SliceStyles = (sliceStyles);
                // This local tooltip belongs to the popup chart only; the field still refers to
                // the inline chart's tooltip.
                ChartTooltipBehavior tooltipBehavior = new ChartTooltipBehavior(this.Activity);
                tooltipBehavior.SetContentAdapter(new Helpers.ContentAdapter(this.Activity, totalValue));
                tooltipBehavior.ApplyDefaultStyles = false;
                pieChartView.Behaviors.Add(tooltipBehavior);
                pieChartView.Series.Add(converter);
                List<LegendDataModel> legendResults = new List<LegendDataModel>();
                // Rows are built in slice order so each colour matches its slice; sorting by value
                // happens after the colours are assigned, so it keeps them matched.
                for (int i = 0; i < pieChartResults.Size(); i++)
                {
                    legendResults.Add(new LegendDataModel()
                    {
                        Name = (pieChartResults.Get(i) as PieChartResult).SectionName,
                        SectionValue = (pieChartResults.Get(i) as PieChartResult).SectionValue,
                        RectColor = stringsColor[i]
                    });
                }
                (layoutPopUp.FindViewById(Resource.Id.lv_legend) as ListView).Adapter = new Helpers.LegendAdapter(this.Activity, legendResults.OrderByDescending(i => i.SectionValue).ToList(), totalValue);
                LinearLayout chartHolder = (LinearLayout)layoutPopUp.FindViewById(Resource.Id.chart_holder);
                chartHolder.RemoveAllViews();
                chartHolder.AddView(pieChartView);
                alert.SetView(layoutPopUp);
                SimpleFieldEdit = alert.Create();
                SimpleFieldEdit.DismissEvent += delegate
                {
                    if (imagePopupView != null)
                        imagePopupView.Click -= ImageViewDownload_Click;
                };
                SimpleFieldEdit.Show();
                // Converts 700 by 600 density-independent units to pixels, rounding half up; at
                // density 2.0, 700 becomes 1400.5 and the cast gives 1400.
                Utils.GetHeight(Activity);
                SimpleFieldEdit.Window.SetLayout((int)(700 * Resources.DisplayMetrics.Density + 0.5f), (int)(600 * Resources.DisplayMetrics.Density + 0.5f));

            }
            catch
            {
            }
        }

        /// <summary>
        /// Below Android M the popup is saved straight away; from M on it is saved only when the
        /// permission check returns true.
        /// </summary>
        private void ImageViewDownload_Click(object sender, EventArgs e)
        {
            Utils objUtils = new Utils();
            if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.M)
            {
                objUtils.CreateSaveBitmapAsync(Activity, layoutPopUp,"SavingsChart");
            }
            else
            {
                var val = objUtils.CreateSaveBitmapPermissionAsync(Activity);
                if (val == true)
                {
                    objUtils.CreateSaveBitmapAsync(Activity, layoutPopUp,"SavingsChart");
                }
            }
        }

        /// <summary>
        /// Dismisses the dialog that sent the click.
        /// </summary>
        private void OnSet(object sender, DialogClickEventArgs e)
        {
            var imm = (Android.Views.InputMethods.InputMethodManager)Activity.GetSystemService(Android.Content.Context.InputMethodService);
            AlertDialog simpleField = (AlertDialog)sender;
            simpleField.Dismiss();

        }
        #endregion

        #region LoadSubPieData
        /// <summary>
        /// Fills the horizontal strip with one white tile per sub-chart, showing its title and
        /// device category, each tile carrying its setup id as the view Id for station_click.
        /// </summary>
        private void LoadSubPieData(LinearLayout lmain, LinearLayout lSubPieChart, IList<ScrollGridModel> scrollgridList)
        {
            lSubPieChart.RemoveAllViews();
            // Sizes derive from lmain's current height; for a height of 1000 they are 70, 50 and
            // 50, and a view not yet laid out has height 0, which makes them all 0.
            var Width = Convert.ToInt16(lmain.Height * 0.07);
            var Height = Convert.ToInt16(lmain.Height * 0.05);
            var Spaceheight = Convert.ToInt16(lmain.Height * 0.05);
            if (scrollgridList.Count > 0)
            {
                for (int i = 0; i < scrollgridList.Count; i++)
                {
                    TableLayout LstPieLayout = new TableLayout(Activity);
                    // Each tile is at least 30% of lmain's height tall, for example 300 for a
                    // height of 1000.
                    LstPieLayout.SetMinimumHeight(Convert.ToInt16(lmain.Height * 0.3));
                    LstPieLayout.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.White));
                    TableRow SubPieRow1 = new TableRow(Activity);
                    LstPieLayout.Click += station_click;
                    // The setup id stored as the view Id is how station_click knows which chart to
                    // load.
                    LstPieLayout.Id = scrollgridList[i].DonutChartSetupID;

                    TableRow SubPieRow2 = new TableRow(Activity);

                    TextView text1 = new TextView(Activity);
                    text1.Text = scrollgridList[i].DonutChartTitle;
                    text1.SetTextColor(Color.ParseColor("#58585A"));
                    text1.SetTextSize(ComplexUnitType.Sp, 12);
                    text1.SetPadding(4, 4, 4, 4);

                    TextView text2 = new TextView(Activity);
                    text2.Text = scrollgridList[i].DeviceCategory;
                    text2.SetTextColor(Color.ParseColor("#58585A"));
                    text2.SetTextSize(ComplexUnitType.Sp, 12);
                    text2.SetPadding(4, 4, 4, 4);


                    // Each text row is as wide as lmain, so one tile fills the visible width and
                    // the others are reached by scrolling.
                    TableRow.LayoutParams tbllayoutNr = new TableRow.LayoutParams(lmain.Width, LinearLayout.LayoutParams.WrapContent);
                    text1.LayoutParameters = tbllayoutNr;
                    SubPieRow1.AddView(text1);
                    LstPieLayout.AddView(SubPieRow1, 0);

                    TableRow.LayoutParams tbllayoutPr = new TableRow.LayoutParams(lmain.Width, LinearLayout.LayoutParams.WrapContent);
                    text2.LayoutParameters = tbllayoutPr;
                    SubPieRow2.AddView(text2);
                    LstPieLayout.AddView(SubPieRow2, 1);


                    Space space = new Space(Activity);
                    // A 6-pixel-wide spacer separates the tiles.
                    LinearLayout.LayoutParams spaceparam = new LinearLayout.LayoutParams(6, LstPieLayout.Height);
                    lSubPieChart.AddView(LstPieLayout);
                    lSubPieChart.AddView(space, spaceparam);
                }
                // for Pie Chart last Horizontal ScrollView 
                View ivLastComponent = view.FindViewById<ImageView>(Resource.Id.ivQvbottom);
                // Scrolling back to the left start makes a reload show the first tile.
                view.FindViewById<HorizontalScrollView>(Resource.Id.linearLayoutHor).FullScroll(FocusSearchDirection.Left);

                ivLastComponent.Visibility = ViewStates.Visible;
                // Blinks the bottom indicator once and hides it again after 500 ms.
                Animation anim = AnimationUtils.LoadAnimation(Activity, Resource.Animation.blink);
                ivLastComponent.StartAnimation(anim);
                ivLastComponent.PostDelayed(() => ivLastComponent.Visibility = ViewStates.Invisible, 500);
            }
            else
            {
                view.FindViewById<RelativeLayout>(Resource.Id.pics_RelativeLayout).Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Closes the tooltip, reloads this widget for the tapped tile's chart id, then sends that
        /// id to the other fragments under the same rules as a chart tap.
        /// </summary>
        private void station_click(object sender, System.EventArgs e)
        {
            if (tooltipBehavior != null)
                tooltipBehavior.Close();
            TableLayout station = sender as TableLayout;
            // The tile's Id is the DonutChartSetupID set in LoadSubPieData.
            int cld_donutChartId = station.Id;
            if (view.FindViewById(Resource.Id.then_pcsavings_message) == null || view.FindViewById(Resource.Id.then_pcsavings_message) != null)
            {
                LoadSavingsWidget(station.Id, dateOfInterest);
            }
            // save clicked pie chart coldefinitionid
            if (string.IsNullOrEmpty(siteRefNo))
            {
                // As with a chart tap, refreshing happens only for portfolio-level data, with a
                // network connection, and when the id differs from the last one sent.
                if (Utils.IsNetworkAvailable && DoughnutId != station.Id)
                {
                    DoughnutId = station.Id;
                    RefreshWeather(station.Id);
                    RefreshMARS(station.Id);
                    RefreshPortfolio(station.Id);
                }
            }
          
        }
        #endregion

        #region Loading Data with PieChart 
        /// <summary>
        /// Rebuilds pieChartResults from the series, keeping values of 0 or more, and returns true
        /// when nothing is left to draw; for values 5, -2 and 3 two results remain and false is
        /// returned.
        /// </summary>
        private bool InitData(IList<SavingsChartSeries> chartSeries)
        {
            pieChartResults = new Java.Util.ArrayList();
            int count = chartSeries.Count;
            for (int i = 0; i < count; i++)
            {
                if (chartSeries[i].SectionValue >= 0)
                    pieChartResults.Add(new PieChartResult(chartSeries[i].SectionName, chartSeries[i].SectionValue));
            }
            if (pieChartResults.IsEmpty)
                return true;
            else
                return false;
        }

        #region Download PieChart

        /// <summary>
        /// Saves card_view as a timestamped JPEG in the public Downloads folder and tells the user
        /// where it went.
        /// </summary>
        private void Download_PieChart()
        {
            Java.Util.Date date = new Java.Util.Date();
            var CurrentTime = Android.Text.Format.DateFormat.Format("yyyy-MM-dd_HH-mm-ss", date).ToString();
            var Download_Path_To_Save = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath;
            string fileName = "SavingsChart" + CurrentTime + ".jpg";
            string full_path_TO_save = System.IO.Path.Combine(Download_Path_To_Save, fileName);
            // FileMode.CreateNew below throws if the file exists, so an earlier file with the same
            // name is deleted first.
            if (System.IO.File.Exists(full_path_TO_save))
            {
                System.IO.File.Delete(full_path_TO_save);
            }
            if (!System.IO.Directory.Exists(Download_Path_To_Save))
            {
                System.IO.Directory.CreateDirectory(Download_Path_To_Save);
            }

            //save bit map image
            View u = view.FindViewById(Resource.Id.card_view);
            // The drawing cache is enabled only long enough to copy it into a separate bitmap,
            // then turned off again.
            u.DrawingCacheEnabled = true;
            using (Bitmap bitmap = Bitmap.CreateBitmap(u.GetDrawingCache(true)))
            {
                u.DrawingCacheEnabled = false;

                using (var os = new System.IO.FileStream(full_path_TO_save, System.IO.FileMode.CreateNew))
                {
                    // Quality 95 of 100 keeps the JPEG close to the screen image.
                    bitmap.Compress(Bitmap.CompressFormat.Jpeg, 95, os);
                }

                // The media scanner broadcast makes the new file show up in gallery and file apps.
                Intent mediaScanIntent = new Intent(Intent.ActionMediaScannerScanFile);
                Android.Net.Uri contentUri = Android.Net.Uri.FromFile(new Java.IO.File(full_path_TO_save));
                mediaScanIntent.SetData(contentUri);
                Activity.SendBroadcast(mediaScanIntent);
            }

            Toast.MakeText(Activity, string.Format("Image has been saved to this location {0}", Download_Path_To_Save), ToastLength.Long).Show();

        }
        #endregion

        #region Conversion class for Pie Chart

        //Sample PieChart data
        public class PieChartResult : Java.Lang.Object
        {
            public string SectionName { get; set; }
            public double SectionValue { get; set; }

            /// <summary>
            /// Slice data derives from Java.Lang.Object so it can be stored in the Java ArrayList
            /// that the chart series binds to.
            /// </summary>
            public PieChartResult(string SectionName, double SectionValue)
            {
                this.SectionName = SectionName;
                this.SectionValue = SectionValue;
            }
        }

        /// <summary>
        /// Doughnut series used by both charts; the selection overrides only pass through to the
        /// base, and the legend title is the slice's SectionName.
        /// </summary>
        public class DashboardConverter : DoughnutSeries
        {
            public DashboardConverter() { }

            protected override void OnIsSelectedChanged()
            {
                base.OnIsSelectedChanged();
            }


            protected override void OnDataPointSelectionChanged(DataPoint p0)
            {
                base.OnDataPointSelectionChanged(p0);
            }

            protected override string GetLegendTitle(PieDataPoint point)
            {
                // Assumes every data item is a PieChartResult; InitData only ever adds that type.
                return (point.DataItem as PieChartResult).SectionName.ToString();
            }
        }

        /// <summary>
        /// Binds chart values by property name: "SectionName" returns the name, and any other name
        /// returns SectionValue rounded to two decimals.
        /// </summary>
        public class PieChartResulttDataBinding : DataPointBinding
        {
            private string propertyName;
            public PieChartResulttDataBinding(string propertyName)
            {
                this.propertyName = propertyName;
            }

            public override Java.Lang.Object GetValue(Java.Lang.Object p0)
            {
                if (propertyName == "SectionName")
                {
                    return (p0 as PieChartResult).SectionName;
                }
                else
                {
                    // Rounding affects only what the chart draws; 12.3456 is bound as 12.35 while
                    // the stored value stays unchanged.
                    return System.Math.Round((p0 as PieChartResult).SectionValue, 2);
                }

            }
        }
        #endregion
        #endregion

    }
}
