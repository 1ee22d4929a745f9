/*
 * Shows a site's monthly consumption against a reference period in three charts. There is a
 * clustered column chart, a horizontal bar chart of totals, and a pair of overlaid line charts.
 * Users choose a category and a unit from two spinners, and the fragment reloads when the choice
 * changes. OnCreateView clears the stored defaults and starts LoadChartContents, which fetches the
 * display model and categories and hands them to SortAndBindChart; on success that method calls
 * BindUnits to fetch the units for the stored category. The "DefaultCategory" and "DefaultUnit"
 * preference keys, the CategoryObj and UnitsObjs lookups, and the two tooltip behaviors are shared
 * by the selection handlers and the rebuild path. Tapping a column sends the chosen month to
 * sibling widget fragments, and a button saves a snapshot of the view.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using System;
using Java.Util;
using Android.Graphics;
using EDGE4App.Droid.Helpers;
using System.Collections.Generic;
using TorreRa.Models;
using Android.Content;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart;
using Com.Telerik.Widget.Chart.Engine.DataPoints;
using Com.Telerik.Widget.Chart.Engine.Databinding;
using Com.Telerik.Widget.Chart.Visualization.Behaviors;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes;
using Android.Text;
using System.Linq;
using Com.Telerik.Widget.Chart.Engine.Axes.Common;
using Android.Graphics.Drawables;
using System.Threading.Tasks;
using TorreRa.ViewModels;
using TorreRa.SitePerformance;
using TorreRa.Helpers;
using TorreRa;
using Path = System.IO.Path;
using IOFile = System.IO.File;
using IODirectory = System.IO.Directory;
using FileStream = System.IO.FileStream;
using FileMode = System.IO.FileMode;
using JavaFile = Java.IO.File;
using Uri = Android.Net.Uri;

namespace EDGE4App.Droid
{
    /// <summary>
    /// Implements the chart selection listener so that taps on the column chart arrive in
    /// OnSelectionChanged, which is registered through the selection behavior built in
    /// SortAndBindChart.
    /// </summary>
    public class SiteGraphFragment : Android.Support.V4.App.Fragment, IChartSelectionChangeListener
    {
        #region Member Variables
        /// <summary>
        /// Application context rather than the activity, so it stays usable regardless of the
        /// fragment's attachment; it is only used to construct AppPreferences instances.
        /// </summary>
        private Context mContext = global::Android.App.Application.Context;
        private SitePerformanceBL objSitePerformanceBL;
        /// <summary>
        /// Filled and sorted by name in BindUnits; the unit handlers use it to turn a selected unit
        /// name back into a UnitID.
        /// </summary>
        private IList<usp_EDGE4_getAllUnitListForSiteCategory_Result> UnitsObjs;
        /// <summary>
        /// Assigned only while still null, so the first successful category fetch is kept for the
        /// fragment's lifetime and later fetches are discarded; it maps trimmed DeviceCategory
        /// names to CategoryID.
        /// </summary>
        private IList<usp_EDGE4_getDeviceCategoriesForSitePerformanceGraph_Result> CategoryObj;
        /// <summary>
        /// Holds the latest fetched model; SortAndBindChart tests this field for null sections
        /// while reading series from its parameter, and both refer to the same object when called
        /// from LoadChartContents.
        /// </summary>
        private SitePerformanceDisplayModel siteDisplayModel;
        private View rootView;
        string SetCategoryName;
        /// <summary>
        /// Sorted category names backing the category spinner, rebuilt on each LoadCategoryOptions
        /// call.
        /// </summary>
        private List<string> Category;
        /// <summary>
        /// Sorted unit names backing the unit spinner, or the single "No Data Available" entry when
        /// no units are loaded.
        /// </summary>
        private List<string> Units;
        /// <summary>
        /// Set to false right before the category spinner's adapter and selection are reset, so the
        /// next ItemSelected event is swallowed and only flips it back to true; only events after
        /// that reload the chart.
        /// </summary>
        private bool isUserCategoryAction;
        /// <summary>
        /// Same gating as isUserCategoryAction, for the unit spinner and LoadUnitOptions.
        /// </summary>
        private bool isUserUnitAction;
        /// <summary>
        /// Tooltip on the coloured line chart; the click handlers on the other charts close it so
        /// only one tooltip is open at a time.
        /// </summary>
        private ChartTooltipBehavior tooltipBehaviorLine;
        /// <summary>
        /// Tooltip on the clustered column chart, replaced on every rebuild; the bar and line
        /// charts close it when clicked.
        /// </summary>
        private ChartTooltipBehavior tooltipBehavior;
        #endregion
        #region Unit Categories
        /// <summary>
        /// "0" together with an empty unit ID marks the default first load, in which
        /// SortAndBindChart stores the server-chosen category and unit as the defaults.
        /// </summary>
        string category = "0";
        /// <summary>
        /// Empty unit for the first load so the server picks the unit.
        /// </summary>
        string unit = "";
        #endregion

        #region EDGEWeb variables
        /// <summary>
        /// Parsed with Convert.ToInt32 when fetching menu links, so a null value becomes 0.
        /// </summary>
        public string portfolioId { get; set; }
        /// <summary>
        /// Expected to begin with year and month separated by '-': OnSelectionChanged splits it on
        /// '-', and SortAndBindChart passes it through Convert.ToDateTime.
        /// </summary>
        public string dateOfInterest { get; set; }
        /// <summary>
        /// Site reference passed to every data, category, unit and menu-link request.
        /// </summary>
        public string siteRefNo { get; set; }
        #endregion
        /// <summary>
        /// Result of the last BindUnits call made by the category handler; the reload only runs
        /// when it is true.
        /// </summary>
        public bool IsUnitsLoaded;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Inflates the layout, clears the stored defaults, starts the menu-link and chart loads
        /// and wires the selector handlers. Neither async load is awaited, so the view is returned
        /// while both are still running.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            rootView = inflater.Inflate(Resource.Layout.site_graph_layout, container, false);

            objSitePerformanceBL = new SitePerformanceBL();

            RelativeLayout layout = (RelativeLayout)rootView.FindViewById(Resource.Id.linearLayoutSiteGraph);
            TextView tSiteTitle = (TextView)rootView.FindViewById(Resource.Id.textViewMainTitle);

            ProgressBarIShowing(true);
            AppPreferences data = new AppPreferences(mContext);
            // Removing both keys makes the first bind store fresh defaults, and makes
            // SetInitialCategoryParameter show the placeholders if that first bind finds no data.
            data.deleteKey("DefaultCategory");
            data.deleteKey("DefaultUnit");
            // async void and not awaited, so the menu links are filled in independently of the
            // chart load.
            LoadMenuLinkContents();
            // Initial load with no unit and category "0", which is the combination
            // SortAndBindChart treats as the default load.
            LoadChartContents("", rootView, layout, "", unit, category, tSiteTitle);
            ImageView ScreenCapture = rootView.FindViewById<ImageView>(Resource.Id.btnSscreenCapture);
            // Tapping the layouts below opens the matching spinner's dropdown; the spinners'
            // ItemSelected handlers then reload the chart.
            ScreenCapture.Click += imgSreenCapture_Click;
            RelativeLayout linearLayoutCategory = rootView.FindViewById<RelativeLayout>(Resource.Id.linearLayoutCategory);
            linearLayoutCategory.Click += CategoryImage_Click;
            RelativeLayout linearLayoutUnit = rootView.FindViewById<RelativeLayout>(Resource.Id.linearLayoutUnit);
            linearLayoutUnit.Click += UnitImage_Click;
            Spinner CategorySpinner = rootView.FindViewById<Spinner>(Resource.Id.spinnerCategory);
            CategorySpinner.ItemSelected += Category_ItemSelected;
            Spinner UnitSpinner = rootView.FindViewById<Spinner>(Resource.Id.spinnerUnits);
            UnitSpinner.ItemSelected += Unit_ItemSelected;


            return rootView;
        }

        /// <summary>
        /// Fetches the display model for the site, date, login, unit and category, then the site's
        /// categories, and rebuilds the charts through SortAndBindChart. unitId decides whether
        /// defaults are stored; unit and category go to the data request. The two are the same
        /// value when called from the selection handlers. IsSiteLoaded stays false until the bind
        /// or the no-data path sets it back to true.
        /// </summary>
        public async void LoadChartContents(string unitId, View rootView, RelativeLayout linearLayoutPortfolioGraph, string param, string unit, string category, TextView tSiteTitle)
        {
            try
            {
                ((MyApplication)this.Activity.Application).IsSiteLoaded = false;
                ImageView ScreenCapture = rootView.FindViewById<ImageView>(Resource.Id.btnSscreenCapture);
                ScreenCapture.Enabled = true;
                rootView.FindViewById<TextView>(Resource.Id.textViewUnitLabel).Text = "";
                rootView.FindViewById<TextView>(Resource.Id.viewCategoryTextView).Visibility = ViewStates.Invisible;
                rootView.FindViewById<TextView>(Resource.Id.leftLegendTextView).Visibility = ViewStates.Invisible;
                rootView.FindViewById<TextView>(Resource.Id.rightLegendTextView).Visibility = ViewStates.Invisible;

                // category must parse as an integer; for example an empty string makes Int32.Parse
                // throw, and the catch below then shows the no-data state.
                siteDisplayModel = await objSitePerformanceBL.ConvertIntoSitePerformanceDisplayObject(siteRefNo, dateOfInterest, ((HomeActivity)Activity).loginId, unit, Int32.Parse(category));
                // Categories are requested on every load, but the check below keeps only the first
                // list received.
                var categories = await objSitePerformanceBL.SitePerformanceCategoryCall(((HomeActivity)Activity).loginId, 0, 0, true, siteRefNo);
                if (CategoryObj == null)
                    CategoryObj = categories;
                SortAndBindChart(unitId, category, siteDisplayModel, linearLayoutPortfolioGraph, tSiteTitle);
            }
            catch (Exception ex)
            {
                // SortAndBindChart catches its own failures, so this mainly handles a failed fetch
                // and shows the no-data state.
                NoDataException();
            }
            // Runs after success or failure: the portfolio widget container, if present, is
            // scrolled back to the top.
            var portFragment = FragmentManager.FindFragmentById(Resource.Id.widgetPortfolioContainer);
            if (portFragment != null)
            {
                ((WidgetLayoutFragment)portFragment).mainScrollView.FullScroll(FocusSearchDirection.Up);
            }
        }
        /// <summary>
        /// Requests the web menu links for the portfolio, site and login and stores each link's URL
        /// in the Tag of a button in the host activity. Click handling for those buttons lives
        /// elsewhere. Each button's link is chosen by MenuName, the first match winning.
        /// </summary>
        public async void LoadMenuLinkContents()
        {
            HomeViewModel homeViewModel = new HomeViewModel();

            // The request is awaited before the activity's buttons are touched, so the tags are
            // set only once the links arrive.
            var MenuLinkWebApplication = await homeViewModel.GetWebMenuLinks(Convert.ToInt32(portfolioId), siteRefNo, ((HomeActivity)Activity).loginId);

            if (MenuLinkWebApplication != null)
            {

                // In IsRenneren mode, the review button opens the consumption graph link and the
                // alert setup button is shown. Otherwise the review button opens the MARS report
                // link and the alert setup button is hidden.
                if (((HomeActivity)Activity).IsRenneren)
                {
                    ((HomeActivity)Activity).FindViewById<Button>(Resource.Id.btnMARSReviewAnResolve).Tag = MenuLinkWebApplication.Where(p => p.MenuName == "ConsumptionGraph").FirstOrDefault().MenuLink;
                    ((HomeActivity)Activity).FindViewById<Button>(Resource.Id.btnSetUpAlerts).Visibility = ViewStates.Visible;
                    ((HomeActivity)Activity).FindViewById<Button>(Resource.Id.btnSetUpAlerts).Tag = MenuLinkWebApplication.Where(p => p.MenuName == "AlertSetup").FirstOrDefault().MenuLink;
                }
                else
                {
                    ((HomeActivity)Activity).FindViewById<Button>(Resource.Id.btnMARSReviewAnResolve).Tag = MenuLinkWebApplication.Where(p => p.MenuName == "ReviewMARSReport").FirstOrDefault().MenuLink;
                    ((HomeActivity)Activity).FindViewById<Button>(Resource.Id.btnSetUpAlerts).Visibility = ViewStates.Gone;
                }

                ((HomeActivity)Activity).FindViewById<Button>(Resource.Id.btnViewAlert).Tag = MenuLinkWebApplication.Where(p => p.MenuName == "ViewAlerts").FirstOrDefault().MenuLink;
            }
        }
        /// <summary>
        /// Resets the header widgets and clears the three chart containers, so repeated loads never
        /// stack charts. When column data exists and its totals are positive, it builds the column
        /// chart, the horizontal total bars and the line overlay, then restores the host controls.
        /// A missing column section, a zero total or any exception shows the no-data state instead,
        /// followed by the category placeholders.
        /// </summary>
        public void SortAndBindChart(string unitId, string category, SitePerformanceDisplayModel siteDataDisplay, RelativeLayout linearLayoutPortfolioGraph, TextView tSiteTitle)
        {
            try
            {
                rootView.FindViewById<TextView>(Resource.Id.textViewNoData).Visibility = ViewStates.Invisible;
                rootView.FindViewById<RelativeLayout>(Resource.Id.linearLayoutCategory).Visibility = ViewStates.Invisible;
                rootView.FindViewById<RelativeLayout>(Resource.Id.linearLayoutUnit).Visibility = ViewStates.Invisible;
                rootView.FindViewById<ImageView>(Resource.Id.linearImageCategory).Visibility = ViewStates.Invisible;
                rootView.FindViewById<ImageView>(Resource.Id.linearImageUnit).Visibility = ViewStates.Invisible;
                rootView.FindViewById<RelativeLayout>(Resource.Id.linearLayoutCategory).Enabled = true;
                rootView.FindViewById<RelativeLayout>(Resource.Id.linearLayoutUnit).Enabled = true;
                // Removing the previous chart views first is what keeps each reload from adding a
                // second set of charts on top of the old one.
                linearLayoutPortfolioGraph.RemoveAllViews();
                ((RelativeLayout)rootView.FindViewById(Resource.Id.relativeLayoutChart1)).RemoveAllViews();
                (rootView.FindViewById(Resource.Id.relativeLayoutChart2) as RelativeLayout).RemoveAllViews();
                (rootView.FindViewById(Resource.Id.relativeLayoutBarChart) as RelativeLayout).RemoveAllViews();

                if (siteDisplayModel.ColumnSeriesData != null)
                {
                    // Nullable sums skip null values, so a section whose values are all null or
                    // zero totals 0 and falls into the no-data branch even though it has points.
                    var ColumnCurrent = siteDisplayModel.ColumnSeriesData.ColumnCurrentSeriesData.Sum(p => p.ConsumptionValue);
                    var ColumnRef = siteDisplayModel.ColumnSeriesData.ColumnRefSeriesData.Sum(p => p.ConsumptionValue);
                    var SumCurrentAndRef = ColumnCurrent + ColumnRef;
                    if (Convert.ToDouble(SumCurrentAndRef) > 0)
                    {
                        string SiteDataMonthsName = "{0} - {1}";
                        // Builds a twelve-month window ending at the date of interest: subtract a
                        // year, then add a month. For a date of interest in March, the label runs
                        // from April of the previous year to March.
                        SiteDataMonthsName = string.Format(SiteDataMonthsName, Convert.ToDateTime(dateOfInterest).AddYears(-1).AddMonths(1).ToString("MMM yy"), Convert.ToDateTime(dateOfInterest).ToString("MMM yy"));
                        #region Widget Header Section
                        rootView.FindViewById<View>(Resource.Id.view1).Visibility = ViewStates.Visible;
                        rootView.FindViewById<View>(Resource.Id.view2).Visibility = ViewStates.Visible;
                        rootView.FindViewById<RelativeLayout>(Resource.Id.linearLayoutCategory).Visibility = ViewStates.Visible;
                        rootView.FindViewById<RelativeLayout>(Resource.Id.linearLayoutUnit).Visibility = ViewStates.Visible;
                        rootView.FindViewById<ImageView>(Resource.Id.linearImageCategory).Visibility = ViewStates.Visible;
                        rootView.FindViewById<ImageView>(Resource.Id.linearImageUnit).Visibility = ViewStates.Visible;
                        rootView.FindViewById<TextView>(Resource.Id.leftLegendTextView).Visibility = ViewStates.Visible;
                        rootView.FindViewById<TextView>(Resource.Id.rightLegendTextView).Visibility = ViewStates.Visible;
                        rootView.FindViewById<TextView>(Resource.Id.viewCategoryTextView).Visibility = ViewStates.Visible;
                        rootView.FindViewById<TextView>(Resource.Id.textViewUnitLabel).Visibility = ViewStates.Visible;
                        rootView.FindViewById<TextView>(Resource.Id.textViewMonths).Visibility = ViewStates.Visible;
                        rootView.FindViewById<TextView>(Resource.Id.textViewSubHeading).Visibility = ViewStates.Visible;

                        rootView.FindViewById<TextView>(Resource.Id.textViewMonths).Text = string.Format("{0}", SiteDataMonthsName);
                        rootView.FindViewById<TextView>(Resource.Id.textViewSubHeading).Text = string.Format("{0}", siteDataDisplay.ColumnSeriesData.SubHeadingTxt);
                        rootView.FindViewById<TextView>(Resource.Id.textViewUnitLabel).Text = string.Format("({0})", siteDataDisplay.BarSeriesData.BarSeriesUnit);
                        string leftTxt = siteDataDisplay.ColumnSeriesData.CategoryLabelTxt;
                        string rightTxt = siteDataDisplay.ColumnSeriesData.UnitName;
                        var appData = new AppPreferences(mContext);
                        // Only the default load (no unit ID, category "0") records the server's
                        // category label and unit name as the defaults; later choices are saved by
                        // the spinner handlers instead.
                        if (string.IsNullOrEmpty(unitId) && category == "0")
                        {
                            appData.deleteKey("DefaultCategory");
                            appData.deleteKey("DefaultUnit");
                            appData.saveKey("DefaultCategory", leftTxt);
                            appData.saveKey("DefaultUnit", rightTxt);
                        }

                        tSiteTitle.Text = "SITE PERFORMANCE - ";
                        // On the default load the selector labels show the stored defaults;
                        // otherwise they keep the text the handlers set.
                        if (string.IsNullOrEmpty(unitId) && category == "0")
                        {
                            rootView.FindViewById<TextView>(Resource.Id.leftTextView).Text = appData.getKey("DefaultCategory");
                            rootView.FindViewById<TextView>(Resource.Id.rightTextView).Text = appData.getKey("DefaultUnit");
                        }

                        #endregion

                        // Column chart: a click closes the line chart's tooltip, so only one
                        // tooltip is open.
                        RadCartesianChartView chart = new RadCartesianChartView(this.Activity);
                        chart.Click += (object s, EventArgs e) =>
                        {
                            if (tooltipBehaviorLine != null && tooltipBehaviorLine.IsTooltipDisplayed)
                            {
                                tooltipBehaviorLine.Close();
                            }
                        };

                        // Value axis fixed at zero, labelling every second step and formatting
                        // labels through the helper converter.
                        LinearAxis verticalAxis = new LinearAxis();
                        verticalAxis.LabelInterval = 2;
                        verticalAxis.ShowLine = false;
                        verticalAxis.LabelValueToStringConverter = new EDGE4App.Droid.Helpers.Utils.LabelValueConverter();
                        verticalAxis.Minimum = 0;


                        // Month categories along the bottom, with no axis line.
                        CategoricalAxis categoricalAxis = new CategoricalAxis();
                        categoricalAxis.ShowLine = false;

                        // ~~~~Set Chart Colors~~~
                        var palette = chart.Palette;

                        // Set the background to translucent if you are using multiple series with the same palette
                        var background = palette.GetEntry("Bar");
                        // The three palette entries line up with the three series in the order
                        // they are added below: entry 0 is the zero-valued spacer, made
                        // transparent, entry 1 the reference series and entry 2 the current
                        // series. Changing the Series.Add order changes which series gets which
                        // colour.
                        background.Fill = (int)Android.Graphics.Color.Transparent;
                        background.Stroke = (int)Android.Graphics.Color.Transparent;

                        // Set your main colors
                        var currentColor = palette.GetEntry("Bar", 2);
                        // Current-period colour; the same value is used for the current bars in
                        // the horizontal chart.
                        currentColor.Fill = (int)Android.Graphics.Color.ParseColor("#00A8E1");
                        currentColor.Stroke = (int)Android.Graphics.Color.ParseColor("#00A8E1");
                        var refColor = palette.GetEntry("Bar", 1);
                        // Reference-period colour, reused for the reference bar and the reference
                        // line.
                        refColor.Fill = (int)Android.Graphics.Color.ParseColor("#FFB60F");
                        refColor.Stroke = (int)Android.Graphics.Color.ParseColor("#FFB60F");

                        chart.Palette = palette;

                        
                        // ~~~Chart Series~~~
                        BarSeries currentCategoricalSeries = new BarSeries();
                        // Values are read from MonthResult.Result and rounded to an integer by
                        // ValueBindingPortfolioPerformance.
                        currentCategoricalSeries.ValueBinding = new ValueBindingPortfolioPerformance("Result");
                        currentCategoricalSeries.CategoryBinding = new CategoryBinding();
                        // Null Series for spacing between the groups
                        currentCategoricalSeries.CombineMode = Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Cluster;
                        // An empty param makes GetChartData emit a zero for every month, so this
                        // series takes a slot in each cluster without drawing a visible bar.
                        currentCategoricalSeries.Data = GetChartData(siteDataDisplay.ColumnSeriesData.ColumnEmptySeriesData, "");

                        BarSeries refCategoricalSeries = new BarSeries();
                        refCategoricalSeries.ValueBinding = new ValueBindingPortfolioPerformance("Result");
                        refCategoricalSeries.CategoryBinding = new CategoryBinding();
                        refCategoricalSeries.CombineMode = Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Cluster;
                        // Reference-period values, clustered next to the spacer and the current
                        // series for each month.
                        refCategoricalSeries.Data = GetChartData(siteDataDisplay.ColumnSeriesData.ColumnRefSeriesData, "RefPeriod");



                        BarSeries barSeries = new BarSeries();
                        barSeries.ValueBinding = new ValueBindingPortfolioPerformance("Result");
                        // Binding "Month" returns the same month string as CategoryBinding, so all
                        // three series share the same categories.
                        barSeries.CategoryBinding = new ValueBindingPortfolioPerformance("Month");
                        barSeries.Data = GetChartData(siteDataDisplay.ColumnSeriesData.ColumnCurrentSeriesData, "CurrentPeriod");
                        barSeries.CombineMode = Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Cluster;

                        chart.VerticalAxis = verticalAxis;
                        chart.HorizontalAxis = categoricalAxis;

                        // Column tooltip with its own content adapter; default styles are turned
                        // off so the adapter's view decides the look.
                        this.tooltipBehavior = new ChartTooltipBehavior(this.Activity);
                        this.tooltipBehavior.SetContentAdapter(new ContentAdapterBar(this.Activity));
                        this.tooltipBehavior.ApplyDefaultStyles = false;
                        chart.Behaviors.Add(tooltipBehavior);


                        // Single selection with this fragment as listener; each tap or deselection
                        // reaches OnSelectionChanged.
                        ChartSelectionBehavior selectionBehavior = new ChartSelectionBehavior();
                        selectionBehavior.DataPointsSelectionMode = Com.Telerik.Widget.Chart.Visualization.Behaviors.ChartSelectionMode.Single;
                        selectionBehavior.SetSelectionChangeListener(this);
                        chart.Behaviors.Add(selectionBehavior);

                        // The order here decides palette assignment: spacer first, reference
                        // second, current third.
                        chart.Series.Add(currentCategoricalSeries);
                        chart.Series.Add(refCategoricalSeries);
                        chart.Series.Add(barSeries);


                        // Width comes from rootView at bind time; the height fills the container.
                        ViewGroup.LayoutParams layoutParams = new ViewGroup.LayoutParams(rootView.Width, ViewGroup.LayoutParams.MatchParent);
                        linearLayoutPortfolioGraph.AddView(chart, layoutParams);

                        //~~~~~Chart action~~~~~
                        categoricalAxis.TickThickness = 0;
                        #region BarLayout


                        // Horizontal total bars: one bar for the reference total and one for the
                        // current total, with text labels laid over the chart.
                        if (siteDisplayModel.BarSeriesData != null)
                        {

                            (rootView.FindViewById(Resource.Id.relativeLayoutBarChart) as RelativeLayout).RemoveAllViews();
                            rootView.FindViewById<RelativeLayout>(Resource.Id.relativeLayoutBarChart).Visibility = ViewStates.Visible;
                            // Clicking the bar chart closes both tooltips.
                            RadCartesianChartView chart3 = new RadCartesianChartView(this.Activity);

                            chart3.Click += (object s, EventArgs e) =>
                            {
                                if (tooltipBehavior != null && tooltipBehavior.IsTooltipDisplayed)
                                {
                                    tooltipBehavior.Close();
                                }
                                if (tooltipBehaviorLine != null && tooltipBehaviorLine.IsTooltipDisplayed)
                                {
                                    tooltipBehaviorLine.Close();
                                }
                            };
                            //~~~~Chart Layout~~~~
                            LinearAxis HorizontalAxis = new LinearAxis();
                            // A value axis placed horizontally with a category axis placed
                            // vertically makes the bars run sideways; both axes and their labels
                            // are hidden.
                            HorizontalAxis.Visible = false;
                            HorizontalAxis.ShowLabels = false;

                            CategoricalAxis VerticalAxis = new CategoricalAxis();
                            VerticalAxis.Visible = false;
                            VerticalAxis.ShowLabels = false;
                            // No gap between categories, so each bar fills its category's height.
                            VerticalAxis.GapLength = 0;
                            //~~~~Bar Axis Series~~~~
                            BarSeries barSeries2 = new BarSeries();
                            barSeries2.ValueBinding = new ValueBindingPortfolioPerformance("Result");
                            barSeries2.CategoryBinding = new CategoryBinding();

                            // GetHorizontalChartData puts a ("0", 0) point before the real values,
                            // so each series has at least one category even when its list is
                            // empty.
                            barSeries2.Data = GetHorizontalChartData(siteDataDisplay.BarSeriesData.CurrentSeriesData, "CurrentPeriod");
                            barSeries2.VerticalAxis = VerticalAxis;
                            barSeries2.HorizontalAxis = HorizontalAxis;

                            // With the palette turned off, the explicit stroke and fill colours
                            // below take effect.
                            barSeries2.CanApplyPalette = false;
                            barSeries2.StrokeColor = (int)Android.Graphics.Color.ParseColor("#00A8E1");
                            barSeries2.FillColor = (int)Android.Graphics.Color.ParseColor("#00A8E1");


                            BarSeries barSeries3 = new BarSeries();
                            barSeries3.ValueBinding = new ValueBindingPortfolioPerformance("Result");
                            barSeries3.CategoryBinding = new CategoryBinding();

                            barSeries3.Data = GetHorizontalChartData(siteDataDisplay.BarSeriesData.RefSeriesData, "RefPeriod");
                            barSeries3.HorizontalAxis = HorizontalAxis;
                            barSeries3.VerticalAxis = VerticalAxis;
                            barSeries3.CanApplyPalette = false;
                            barSeries3.StrokeColor = (int)Android.Graphics.Color.ParseColor("#FFB60F");
                            barSeries3.FillColor = (int)Android.Graphics.Color.ParseColor("#FFB60F");

                            //~~~~Chart Details~~~~
                            chart3.VerticalAxis = VerticalAxis;
                            chart3.HorizontalAxis = HorizontalAxis;
                            chart3.Series.Add(barSeries2);
                            chart3.Series.Add(barSeries3);

                            ViewGroup.LayoutParams layoutParams3 = new ViewGroup.LayoutParams(rootView.Width, ViewGroup.LayoutParams.MatchParent);
                            (rootView.FindViewById(Resource.Id.relativeLayoutBarChart) as RelativeLayout).AddView(chart3, layoutParams3);
                            // Vertical stack of two labels, the reference total above the current
                            // total, added to the same container as the chart so it overlays it.
                            LinearLayout linearLayout = new LinearLayout(this.Activity);
                            LinearLayout.LayoutParams linearParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
                            linearLayout.Orientation = Orientation.Vertical;

                            TextView barTitle = new TextView(this.Activity);
                            string barUnits = siteDataDisplay.BarSeriesData.BarSeriesUnit;
                            double BarTitleValue = Convert.ToDouble(siteDataDisplay.BarSeriesData.RefSeriesData.Select(p => p.ConsumptionValue).FirstOrDefault());
                            double BarValue = Convert.ToDouble(siteDataDisplay.BarSeriesData.CurrentSeriesData.Select(p => p.ConsumptionValue).FirstOrDefault());
                            // Unit type "2000" puts the unit before the number; any other type
                            // puts it after. Values of 100 or more have no decimals and use
                            // thousands separators, and smaller values keep up to two decimals:
                            // 1234.4 gives "1,234", 12.5 gives "12.5" and 7 gives "7".
                            if (siteDataDisplay.BarSeriesData.BarSeriesUnitType != "2000")
                            {
                                // Compares the raw nullable value: null is not >= 100, so it takes
                                // the decimal format and shows 0.
                                if (siteDataDisplay.BarSeriesData.RefSeriesData.Select(p => p.ConsumptionValue).FirstOrDefault() >= 100)
                                {
                                    barTitle.Text = string.Format("{0:#,###,##0}", BarTitleValue) + " " + barUnits;
                                }
                                else
                                {
                                    barTitle.Text = string.Format("{0:#,###,##0.##}", BarTitleValue) + " " + barUnits;
                                }
                            }
                            else
                            {
                                if (BarTitleValue >= 100)
                                {
                                    barTitle.Text = barUnits + " " + string.Format("{0:#,###,##0}", BarTitleValue);
                                }
                                else
                                {
                                    barTitle.Text = barUnits + " " + string.Format("{0:#,###,##0.##}", BarTitleValue);
                                }
                            }
                            // Converts 5 dp to pixels, rounding to nearest with the +0.5 and
                            // truncating cast; at density 1.5 that is 7.5 + 0.5 = 8 px.
                            barTitle.SetPadding(25, (int)(5 * Resources.DisplayMetrics.Density + 0.5f), 0, 0);
                            barTitle.SetTextColor(Color.Black);
                            barTitle.TextSize = 10;
                            // With no reference points the label would only show 0, so it is
                            // hidden while still keeping its space.
                            if (siteDataDisplay.BarSeriesData.RefSeriesData.Count < 1)
                            {
                                barTitle.Visibility = ViewStates.Invisible;
                            }

                            TextView barUnit = new TextView(this.Activity);
                            if (siteDataDisplay.BarSeriesData.BarSeriesUnitType != "2000")
                            {
                                if (siteDataDisplay.BarSeriesData.CurrentSeriesData.Select(p => p.ConsumptionValue).FirstOrDefault() >= 100)
                                {
                                    barUnit.Text = string.Format("{0:#,###,##0}", BarValue) + " " + barUnits;
                                }
                                else
                                {
                                    barUnit.Text = string.Format("{0:#,###,##0.##}", BarValue) + " " + barUnits;
                                }
                            }
                            else
                            {
                                if (BarValue >= 100)
                                {
                                    barUnit.Text = barUnits + " " + string.Format("{0:#,###,##0}", BarValue);
                                }
                                else
                                {
                                    barUnit.Text = barUnits + " " + string.Format("{0:#,###,##0.##}", BarValue);
                                }
                            }
                            // Top padding of 3 dp, reduced to 1 dp on API levels above Lollipop
                            // MR1.
                            var unitSpace = 3;
                            // Checks whether the device's API level is above Lollipop MR1, which
                            // selects the smaller 1 dp padding.
                            if (Android.OS.Build.VERSION.SdkInt > Android.OS.BuildVersionCodes.LollipopMr1)
                            {
                                unitSpace = 1;
                            }
                            barUnit.SetPadding(25, (int)(unitSpace * Resources.DisplayMetrics.Density + 0.5f), 0, 0);
                            barUnit.SetTextColor(Color.Black);
                            barUnit.TextSize = 10;
                            if (siteDataDisplay.BarSeriesData.CurrentSeriesData.Count < 1)
                            {
                                barUnit.Visibility = ViewStates.Invisible;
                            }
                            ViewGroup.LayoutParams layoutParams4 = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                            linearLayout.AddView(barTitle, layoutParams4);
                            linearLayout.AddView(barUnit, layoutParams4);


                            (rootView.FindViewById(Resource.Id.relativeLayoutBarChart) as RelativeLayout).AddView(linearLayout, linearParams);
                        }
                        else
                        {
                            // Gone rather than invisible, so the empty container takes no space.
                            rootView.FindViewById<RelativeLayout>(Resource.Id.relativeLayoutBarChart).Visibility = ViewStates.Gone;
                        }
                        #endregion

                        #region LineGraphLayout
                        // Two charts share one value range. The first, in chart 2, draws
                        // transparent lines and shows only the value-axis labels. The second, in
                        // chart 1, draws the visible coloured lines with hidden axes and carries
                        // the line tooltip. Matching minimum and maximum keep the lines aligned
                        // with the labels.
                        if (siteDisplayModel.LineSeriesData != null)
                        {

                            (rootView.FindViewById(Resource.Id.relativeLayoutChart1) as RelativeLayout).RemoveAllViews();
                            (rootView.FindViewById(Resource.Id.relativeLayoutChart2) as RelativeLayout).RemoveAllViews();
                            rootView.FindViewById<RelativeLayout>(Resource.Id.relativeLayoutChart1).Visibility = ViewStates.Visible;
                            rootView.FindViewById<RelativeLayout>(Resource.Id.relativeLayoutChart2).Visibility = ViewStates.Visible;

                            // Label-only chart: its series exist to size the axis and have
                            // transparent strokes.
                            RadCartesianChartView line = new RadCartesianChartView(this.Activity);
                            CategoricalAxis lineCategoricalAxis = new CategoricalAxis();
                            lineCategoricalAxis.Visible = false;
                            line.HorizontalAxis = lineCategoricalAxis;
                            LinearAxis lineVerticalAxis = new LinearAxis();
                            lineVerticalAxis.ShowLine = false;
                            lineVerticalAxis.LabelInterval = 3;
                            lineVerticalAxis.LabelValueToStringConverter = new EDGE4App.Droid.Helpers.Utils.LabelValueNoDecimalConverter();
                            // Replaced below once the series minimum is known.
                            lineVerticalAxis.Minimum = 0;
                            line.VerticalAxis = lineVerticalAxis;


                            // Current-period values on the label chart; the stroke is made
                            // transparent below.
                            LineSeries anotherseries = new LineSeries();
                            anotherseries.CategoryBinding = new ValueBindingPortfolioPerformance("Month");
                            anotherseries.ValueBinding = new ValueBindingPortfolioPerformance("Result");
                            anotherseries.Data = GetChartData(siteDataDisplay.LineSeriesData.LineCurrentSeriesData, "CurrentPeriod");
                            anotherseries.VerticalAxis = lineVerticalAxis;
                            anotherseries.HorizontalAxis = lineCategoricalAxis;

                            // Palette off so the transparent stroke applies.
                            anotherseries.CanApplyPalette = false;
                            anotherseries.StrokeColor = (int)Android.Graphics.Color.Transparent;
                            LineSeries anotherseries1 = new LineSeries();
                            anotherseries1.CategoryBinding = new ValueBindingPortfolioPerformance("Month");
                            anotherseries1.ValueBinding = new ValueBindingPortfolioPerformance("Result");
                            anotherseries1.Data = GetChartData(siteDataDisplay.LineSeriesData.LineRefSeriesData, "RefPeriod");
                            anotherseries1.VerticalAxis = lineVerticalAxis;
                            anotherseries1.HorizontalAxis = lineCategoricalAxis;

                            anotherseries1.CanApplyPalette = false;
                            anotherseries1.StrokeColor = (int)Android.Graphics.Color.Transparent;
                            line.Series.Add(anotherseries);
                            line.Series.Add(anotherseries1);
                            // Nullable Min and Max skip null values in each series.
                            var MinAxis1 = siteDataDisplay.LineSeriesData.LineCurrentSeriesData.Min(m => m.ConsumptionValue);
                            var MinAxis2 = siteDataDisplay.LineSeriesData.LineRefSeriesData.Min(m => m.ConsumptionValue);
                            var MaxAxis1 = siteDataDisplay.LineSeriesData.LineCurrentSeriesData.Max(m => m.ConsumptionValue);
                            var MaxAxis2 = siteDataDisplay.LineSeriesData.LineRefSeriesData.Max(m => m.ConsumptionValue);

                            // Range runs from the smaller minimum minus 1 to the larger maximum
                            // plus 1. With a current range of 40–90 and a reference range of
                            // 35–100, the axis spans 34–101.
                            lineVerticalAxis.Minimum = MinAxis1 < MinAxis2 ? (MinAxis1.Value - 1) : (MinAxis2.Value - 1);
                            lineVerticalAxis.Maximum = MaxAxis1 > MaxAxis2 ? (MaxAxis1.Value + 1) : (MaxAxis2.Value + 1);
                            // 5 dp narrower than the root view, converted with the same rounding
                            // as the bar labels.
                            ViewGroup.LayoutParams layoutParams2 = new ViewGroup.LayoutParams(rootView.Width - ((int)(5 * Resources.DisplayMetrics.Density + 0.5f)), ViewGroup.LayoutParams.MatchParent);
                            (rootView.FindViewById(Resource.Id.relativeLayoutChart2) as RelativeLayout).AddView(line, layoutParams2);
                            lineVerticalAxis.TickThickness = 0;


                            // Visible line chart: a click closes the column tooltip, while its own
                            // tooltip behavior is added below.
                            var line2 = new RadCartesianChartView(this.Activity);
                            line2.Click += (object s, EventArgs e) =>
                            {
                                if (tooltipBehavior != null && tooltipBehavior.IsTooltipDisplayed)
                                {
                                    tooltipBehavior.Close();
                                }

                            };

                            CategoricalAxis lineCategoricalAxis2 = new CategoricalAxis();
                            lineCategoricalAxis2.Visible = false;
                            line2.HorizontalAxis = lineCategoricalAxis2;
                            LinearAxis lineVerticalAxis2 = new LinearAxis();
                            lineVerticalAxis2.Visible = false;
                            lineVerticalAxis2.ShowLine = false;
                            lineVerticalAxis2.LabelInterval = 3;
                            lineVerticalAxis2.LabelValueToStringConverter = new EDGE4App.Droid.Helpers.Utils.LabelValueNoDecimalConverter();
                            lineVerticalAxis2.Minimum = 0;
                            line2.VerticalAxis = lineVerticalAxis2;
                            // Current-period line, 4 thick, in its own colour; the reference line
                            // below uses the shared reference colour.
                            LineSeries anotherseries2 = new LineSeries();
                            anotherseries2.CategoryBinding = new ValueBindingPortfolioPerformance("Month");
                            anotherseries2.ValueBinding = new ValueBindingPortfolioPerformance("Result");
                            anotherseries2.Data = GetChartData(siteDataDisplay.LineSeriesData.LineCurrentSeriesData, "CurrentPeriod");
                            anotherseries2.VerticalAxis = lineVerticalAxis2;
                            anotherseries2.HorizontalAxis = lineCategoricalAxis2;

                            anotherseries2.CanApplyPalette = false;
                            anotherseries2.StrokeThickness = 4;
                            anotherseries2.StrokeColor = (int)Android.Graphics.Color.ParseColor("#66C8EF");
                            LineSeries anotherseries3 = new LineSeries();
                            anotherseries3.CategoryBinding = new ValueBindingPortfolioPerformance("Month");
                            anotherseries3.ValueBinding = new ValueBindingPortfolioPerformance("Result");
                            anotherseries3.Data = GetChartData(siteDataDisplay.LineSeriesData.LineRefSeriesData, "RefPeriod");
                            anotherseries3.VerticalAxis = lineVerticalAxis2;
                            anotherseries3.HorizontalAxis = lineCategoricalAxis2;
                            anotherseries3.StrokeThickness = 4;

                            anotherseries3.CanApplyPalette = false;
                            anotherseries3.StrokeColor = (int)Android.Graphics.Color.ParseColor("#FFB60F");
                            // Tooltip for the line chart, kept in a field so the other charts and
                            // the selector clicks can close it.
                            this.tooltipBehaviorLine = new ChartTooltipBehavior(this.Activity);
                            this.tooltipBehaviorLine.SetContentAdapter(new ContentAdapterLine(this.Activity));
                            this.tooltipBehaviorLine.ApplyDefaultStyles = false;
                            line2.Behaviors.Add(tooltipBehaviorLine);

                            line2.Series.Add(anotherseries3);
                            line2.Series.Add(anotherseries2);
                            // Same range as the label chart, so the coloured lines sit against the
                            // visible labels.
                            lineVerticalAxis2.Minimum = MinAxis1 < MinAxis2 ? (MinAxis1.Value - 1) : (MinAxis2.Value - 1);
                            lineVerticalAxis2.Maximum = MaxAxis1 > MaxAxis2 ? (MaxAxis1.Value + 1) : (MaxAxis2.Value + 1);
                            ViewGroup.LayoutParams layoutParams3 = new ViewGroup.LayoutParams(rootView.Width - ((int)(5 * Resources.DisplayMetrics.Density + 0.5f)), ViewGroup.LayoutParams.MatchParent);
                            (rootView.FindViewById(Resource.Id.relativeLayoutChart1) as RelativeLayout).AddView(line2, layoutParams3);
                            lineVerticalAxis2.TickThickness = 0;

                            verticalAxis.TickThickness = 0;
                            #endregion
                        }
                        else
                        {
                            // Chart 1 is made visible even though no line chart was added to it.
                            rootView.FindViewById<RelativeLayout>(Resource.Id.relativeLayoutChart1).Visibility = ViewStates.Visible;
                        }
                        // Columns are placed between ticks rather than on them.
                        categoricalAxis.PlotMode = AxisPlotMode.BetweenTicks;

                        // Not awaited: the unit list and the unit label are refreshed in the
                        // background after the rest of this method completes.
                        BindUnits(false);

                        // Success path: mark the site loaded, re-enable the host's portfolio and
                        // site spinners and dismiss its progress dialog, the same as
                        // NoDataException does.
                        ProgressBarIShowing(false);
                        ((MyApplication)Activity.Application).IsSiteLoaded = true;
                        ((HomeActivity)this.Activity).spinnerPortfoliolist.Enabled = true;
                        ((HomeActivity)this.Activity).spinnerSiteList.Enabled = true;
                        ((HomeActivity)this.Activity).progressDialog.Dismiss();

                    }
                    else
                    {
                        // A zero total shows the no-data state, then the placeholders if no
                        // default category was stored.
                        NoDataException();
                        SetInitialCategoryParameter();
                    }
                }
                else
                {
                    NoDataException();
                    SetInitialCategoryParameter();
                }
            }
            catch
            {
                // Any exception while building the charts ends in the same no-data state.
                NoDataException();
                SetInitialCategoryParameter();
            }

        }
        /// <summary>
        /// When no default category is stored, for example because the first load failed before
        /// storing one, both selectors show the "Category" and "Parameter" placeholders. Only the
        /// category selector is enabled, since units depend on a chosen category.
        /// </summary>
        private void SetInitialCategoryParameter()
        {
            var appData2 = new AppPreferences(mContext);

            if (string.IsNullOrEmpty(appData2.getKey("DefaultCategory")))
            {
                rootView.FindViewById<RelativeLayout>(Resource.Id.linearLayoutCategory).Visibility = ViewStates.Visible;
                rootView.FindViewById<RelativeLayout>(Resource.Id.linearLayoutUnit).Visibility = ViewStates.Visible;
                rootView.FindViewById<RelativeLayout>(Resource.Id.linearLayoutCategory).Enabled = true;
                rootView.FindViewById<RelativeLayout>(Resource.Id.linearLayoutUnit).Enabled = false;
                rootView.FindViewById<TextView>(Resource.Id.leftTextView).Visibility = ViewStates.Visible;
                rootView.FindViewById<TextView>(Resource.Id.rightTextView).Visibility = ViewStates.Visible;
                rootView.FindViewById<ImageView>(Resource.Id.linearImageCategory).Visibility = ViewStates.Visible;
                rootView.FindViewById<ImageView>(Resource.Id.linearImageUnit).Visibility = ViewStates.Visible;
                rootView.FindViewById<TextView>(Resource.Id.leftTextView).Text = "Category";
                rootView.FindViewById<TextView>(Resource.Id.rightTextView).Text = "Parameter";
            }
        }

        /// <summary>
        /// Turns a tapped column into a first-of-month date and asks each sibling widget found by
        /// tag to reload for it. The chart spans the twelve months ending at the date of interest,
        /// so a month number above the month of interest belongs to the previous year. With a date
        /// of interest in March, tapping November gives November of the year before; tapping March
        /// keeps the same year. A deselection closes the tooltip and uses the date of interest's
        /// own month.
        /// </summary>
        public void OnSelectionChanged(ChartSelectionContext p0)
        {
            try
            {
                string redirectDate = string.Empty;

                // Year and month are taken as the first two '-' separated parts of dateOfInterest.
                var yearOfInterest = dateOfInterest.Split('-')[0];
                var monthOfInterest = dateOfInterest.Split('-')[1];
                DataPoint dataPoints = p0.SelectedDataPoint();
                // A null selected point means the column was deselected, so the open tooltip is
                // closed.
                if (dataPoints == null && tooltipBehavior != null)
                {
                    tooltipBehavior.Close();
                }
                if ((dataPoints) != null && (dataPoints.DataItem) != null)
                {
                    // The tapped month string is converted to a month number through Utils.Month
                    // before being compared with the month of interest.
                    if (Int32.Parse(monthOfInterest) < Int32.Parse(Utils.Month(((MonthResult)(dataPoints.DataItem)).Month)))
                    {
                        yearOfInterest = (Int32.Parse(yearOfInterest) - 1).ToString();
                    }


                    // The month string is kept and converted through Utils.Month again when the
                    // date is formatted.
                    monthOfInterest = ((MonthResult)(dataPoints.DataItem)).Month;
                    redirectDate = string.Format("{0}-{1}-01", yearOfInterest, Utils.Month(monthOfInterest));
                }
                else
                {
                    // With nothing selected, the redirect uses the month of interest itself.
                    redirectDate = string.Format("{0}-{1}-01", yearOfInterest, monthOfInterest);
                }

                // The electricity widget is looked up through the activity's support fragment
                // manager; the others below use this fragment's FragmentManager.
                var electricityFragment = ((HomeActivity)this.Activity).SupportFragmentManager.FindFragmentByTag("ELECTRICITY");
                if (electricityFragment != null)
                {
                    ElectricityConsumptionFragment fragView = (ElectricityConsumptionFragment)electricityFragment;
                    if (fragView != null)
                    {
                        fragView.LoadElectricityWidget(redirectDate, false);
                    }
                }
                // Each widget is only reloaded when a fragment with its tag exists.
                var waterFragment = this.FragmentManager.FindFragmentByTag("GAS");
                if (waterFragment != null)
                {
                    GasWaterConsumtionFragment fragView = (GasWaterConsumtionFragment)waterFragment;
                    if (fragView != null)
                    {
                        fragView.LoadWaterGasWidget(redirectDate, false);
                    }
                }
                var siteDataFragment = this.FragmentManager.FindFragmentByTag("SITEDATE");
                if (siteDataFragment != null)
                {
                    SiteDataFragment fragView = (SiteDataFragment)siteDataFragment;
                    if (fragView != null)
                    {
                        fragView.LoadData(redirectDate);
                    }
                }

                var weatherFragment = this.FragmentManager.FindFragmentByTag("WEATHER");
                if (weatherFragment != null)
                {
                    WeatherWidget fragView = (WeatherWidget)weatherFragment;
                    if (fragView != null)
                    {
                        fragView.LoadData(redirectDate);
                    }
                }


                var pieFragment = this.FragmentManager.FindFragmentByTag("PIE");
                if (pieFragment != null)
                {
                    PieChartFragment fragView = (PieChartFragment)pieFragment;
                    if (fragView != null)
                    {
                        // The pie widget is passed 0 along with the date.
                        fragView.LoadSavingsWidget(0, redirectDate);
                    }
                }
            }
            catch (Exception ex)
            {
                string test = ex.Message;
            }
        }
        /// <summary>
        /// Plain site-name and value pair; it derives from Java.Lang.Object so it can be held in
        /// Java collections.
        /// </summary>
        public class ConsumptionData : Java.Lang.Object
        {
            public String SiteName { get; set; }
            public double? ConsumptionValue { get; set; }
        }
        /// <summary>
        /// Category binding that returns the MonthResult's Month string; it assumes every data item
        /// is a MonthResult.
        /// </summary>
        public class CategoryBinding : DataPointBinding
        {
            public override global::Java.Lang.Object GetValue(global::Java.Lang.Object p0)
            {
                return ((MonthResult)p0).Month;
            }
        }
        /// <summary>
        /// Data item placed in the charts' Java ArrayLists, hence the Java.Lang.Object base. Year
        /// is only set by GetChartData for non-empty series and stays null for bar data.
        /// </summary>
        public class MonthResult : Java.Lang.Object
        {
            public double? Result { get; set; }
            public string Month { get; set; }
            public int? Year { get; set; }

            public MonthResult(string month, double? result)
            {
                this.Month = month;
                this.Result = result;
            }
        }
        /// <summary>
        /// Resolves the stored default category to a CategoryID by trimmed name, fetches that
        /// category's units and sorts them by name. It then makes sure DefaultUnit names a unit in
        /// the list and shows it in the right-hand label. If CategoryObj is null or empty, the
        /// request uses category 0.
        /// </summary>
        public async Task<bool> BindUnits(bool isOpen)
        {
            rootView.FindViewById<RelativeLayout>(Resource.Id.linearLayoutUnit).Enabled = true;
            AppPreferences data = new AppPreferences(mContext);
            string categorySelection = data.getKey("DefaultCategory");
            WebApiCall webAPi = new WebApiCall();
            int categoryId = 0;
            if (CategoryObj != null)
            {
                if (CategoryObj.Count > 0)
                {
                    // The first category whose trimmed name equals the trimmed stored default
                    // gives the ID.
                    categoryId = Convert.ToInt16(CategoryObj.Where(x => x.DeviceCategory.Trim() == categorySelection.Trim()).FirstOrDefault().CategoryID);
                }
            }

            // Awaited, so UnitsObjs holds the new list before the default unit is checked.
            UnitsObjs = await objSitePerformanceBL.SitePerformanceUnitsCall(siteRefNo, categoryId);

            UnitsObjs = UnitsObjs.OrderBy(m => m.UnitName).ToList();

            // A stored unit missing from the new list is replaced by the first name
            // alphabetically. For example, a stored "B" with units ["A", "C"] becomes "A".
            if (!UnitsObjs.Select(p => p.UnitName).Contains(data.getKey("DefaultUnit")))
            {
                data.saveKey("DefaultUnit", UnitsObjs.Select(p => p.UnitName).FirstOrDefault());
            }
            rootView.FindViewById<TextView>(Resource.Id.rightTextView).Text = data.getKey("DefaultUnit");

            return true;
        }
        /// <summary>
        /// Builds one MonthResult per series entry in input order, using monthNo as the category.
        /// An empty param gives zero values for spacing; any other param copies the consumption
        /// value and the year.
        /// </summary>
        private Java.Util.ArrayList GetChartData(IList<SeriesModel> data, string param)
        {
            Java.Util.ArrayList arrayOfData = new Java.Util.ArrayList();
            MonthResult objectMonthResult;

            for (int i = 0; i < data.Count; i++)
            {
                // Spacer mode: every point is zero, so nothing is drawn while the month still
                // occupies a slot.
                if (param == "")
                {
                    objectMonthResult = new MonthResult(data[i].monthNo, 0);
                }
                else
                {
                    objectMonthResult = new MonthResult(data[i].monthNo, Convert.ToDouble(data[i].ConsumptionValue)) { Year = data[i].Year != null ? data[i].Year : 0 };
                }

                arrayOfData.Add(objectMonthResult);
            }

            return arrayOfData;
        }
        /// <summary>
        /// Builds bar points keyed by TypeOfValue, after a leading ("0", 0) point. One input item
        /// yields two points, the leading zero and the real value.
        /// </summary>
        private Java.Util.ArrayList GetHorizontalChartData(IList<BarSeriesModel> data, string param)
        {
            Java.Util.ArrayList arrayOfData = new Java.Util.ArrayList();
            // The leading point is added before the loop, so it is always the first element.
            MonthResult objectMonthResult = new MonthResult("0", 0);

            arrayOfData.Add(objectMonthResult);

            for (int i = 0; i < data.Count; i++)
            {
                if (param == "")
                {
                    objectMonthResult = new MonthResult(data[i].TypeOfValue, 0);
                }
                else
                {
                    objectMonthResult = new MonthResult(data[i].TypeOfValue, Convert.ToDouble(data[i].ConsumptionValue));
                }

                arrayOfData.Add(objectMonthResult);
            }

            return arrayOfData;
        }
        #region SubClasses
        /// <summary>
        /// Binding used for both values and categories: "Month" returns the month string, and any
        /// other name returns Result rounded to an integer.
        /// </summary>
        private class ValueBindingPortfolioPerformance : DataPointBinding
        {
            string propertyName;
            public ValueBindingPortfolioPerformance(string propertyName)
            {
                this.propertyName = propertyName;
            }

            /// <summary>
            /// The cast assumes each data item is a MonthResult, which is all that GetChartData and
            /// GetHorizontalChartData produce.
            /// </summary>
            public override Java.Lang.Object GetValue(Java.Lang.Object p0)
            {
                if (propertyName == "Month")
                {
                    return ((MonthResult)p0).Month;
                }
                // Convert.ToInt32 rounds half to even: 2.5 becomes 2 and 3.5 becomes 4. Result is
                // never null here because both builders convert nulls to 0.
                return Convert.ToInt32(((MonthResult)p0).Result.Value);
            }
        }
        #endregion
        /// <summary>
        /// With a network connection, closes any open tooltip and opens the category dropdown;
        /// without one, shows the no-internet toast.
        /// </summary>
        private void CategoryImage_Click(object sender, EventArgs e)
        {
            if (Utils.IsNetworkAvailable)
            {
                if (tooltipBehavior != null && tooltipBehavior.IsTooltipDisplayed)
                {
                    tooltipBehavior.Close();
                }
                if (tooltipBehaviorLine != null && tooltipBehaviorLine.IsTooltipDisplayed)
                {
                    tooltipBehaviorLine.Close();
                }
                LoadCategoryOptions("");
            }
            else
            {
                Toast.MakeText(Activity, Activity.GetText(Resource.String.NoInternetMsg), ToastLength.Long).Show();
            }
        }
        /// <summary>
        /// Same as the category click, but opens the unit dropdown through LoadUnitOptions(true).
        /// </summary>
        private void UnitImage_Click(object sender, EventArgs e)
        {
            if (Utils.IsNetworkAvailable)
            {
                if (tooltipBehavior != null && tooltipBehavior.IsTooltipDisplayed)
                {
                    tooltipBehavior.Close();
                }
                if (tooltipBehaviorLine != null && tooltipBehaviorLine.IsTooltipDisplayed)
                {
                    tooltipBehaviorLine.Close();
                }
                LoadUnitOptions(true);
            }
            else
            {
                Toast.MakeText(Activity, Activity.GetText(Resource.String.NoInternetMsg), ToastLength.Long).Show();
            }
        }
        /// <summary>
        /// Saves a snapshot of the root view when a network connection is available.
        /// </summary>
        private void imgSreenCapture_Click(object sender, EventArgs e)
        {
            if (Utils.IsNetworkAvailable)
            {
                var util = new Utils();
                // Below API 23 the snapshot is saved directly; from API 23 on it is saved only
                // when the permission helper returns true.
                if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.M)
                {
                    CreateSaveBitmapAsync(rootView);
                }
                else
                {
                    if (util.CreateSaveBitmapPermissionAsync(Activity))
                        CreateSaveBitmapAsync(rootView);
                }
                // CreateSaveBitmapAsync paints the view white for the capture; the background is
                // cleared here afterwards, whether or not a capture happened.
                rootView.Background = null;

            }
            else
            {
                Toast.MakeText(Activity, Activity.GetText(Resource.String.NoInternetMsg), ToastLength.Long).Show();
            }
        }
        /// <summary>
        /// Writes a snapshot of rootView to the public Downloads folder and announces it to the
        /// media scanner. It runs synchronously on the calling thread.
        /// </summary>
        private void CreateSaveBitmapAsync(View rootView)
        {
            Date date = new Date();
            string externalStorage = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath;
            // The file name carries a timestamp down to the second, built with the Java-style
            // pattern "yyyy-MM-dd_HH-mm-ss".
            string pngName = "SiteGraph" + " " + Android.Text.Format.DateFormat.Format("yyyy-MM-dd_HH-mm-ss", date) + ".png";
            string pngPath = Path.Combine(externalStorage, pngName);
            // FileMode.CreateNew below throws if the file exists, so a file with the same name is
            // deleted first.
            if (IOFile.Exists(pngPath))
            {
                IOFile.Delete(pngPath);
            }
            if (!IODirectory.Exists(externalStorage))
            {
                IODirectory.CreateDirectory(externalStorage);
            }
            
            // The drawing cache provides the rendered view as a bitmap.
            rootView.DrawingCacheEnabled= true;
            // A white background gives the capture an opaque backdrop behind the charts.
            rootView.SetBackgroundColor(Android.Graphics.Color.White);
            var drawingCache = rootView.GetDrawingCache(true);
            // The cache bitmap is copied before the cache is turned off, because disabling the
            // cache releases its bitmap.
            Bitmap bitmap2 = Bitmap.CreateBitmap(drawingCache);
            rootView.DrawingCacheEnabled = false;

            // Compressed at quality 95 in the format given to Compress, then written to the new
            // file; the stream is disposed by the using block.
            using (var os = new FileStream(pngPath, FileMode.CreateNew))
            {
                bitmap2.Compress(Bitmap.CompressFormat.Jpeg, 95, os);
            }
            // The scan broadcast lets other apps find the new file without waiting for a rescan.
            Intent scanIntent = new Intent(Intent.ActionMediaScannerScanFile);
            Uri fileUri = Uri.FromFile(new JavaFile(pngPath));

            scanIntent.SetData(fileUri);
            Activity.SendBroadcast(scanIntent);
            Toast.MakeText(Activity, "Image has been saved to this device", ToastLength.Long).Show();
        }

        #region LoadSegementFilters
        /// <summary>
        /// Fills the category spinner from CategoryObj, selects the stored default and opens the
        /// dropdown. Nothing happens when CategoryObj is null.
        /// </summary>
        public void LoadCategoryOptions(string CategoryName)
        {
            SetCategoryName = CategoryName;
            try
            {
                Spinner spinnerCategoryPortfoliolist = rootView.FindViewById<Spinner>(Resource.Id.spinnerCategory);

                // Cleared before the adapter and selection change, so the ItemSelected event they
                // trigger is ignored by Category_ItemSelected.
                isUserCategoryAction = false;

                if (CategoryObj != null)
                {
                    // Names are trimmed to match the trimmed comparisons used when mapping a name
                    // back to its CategoryID.
                    Category = CategoryObj.Select(p => p.DeviceCategory.Trim()).OrderBy(p => p).ToList();
                    // A placeholder is inserted only when there is exactly one category;
                    // Category_ItemSelected ignores it.
                    if (CategoryObj.Count == 1) { Category.Insert(0, "-- Select Category --"); }
                    var adapterCategoryList = new PortfolioGraphFragment.CategorySpinnerAdapter(Activity, Android.Resource.Layout.SimpleSpinnerDropDownItem, Category);
                    adapterCategoryList.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                    spinnerCategoryPortfoliolist.Adapter = adapterCategoryList;

                    AppPreferences appData = new AppPreferences(mContext);
                    // Selects the position of the stored default category, if one is stored.
                    if (!string.IsNullOrWhiteSpace(appData.getKey("DefaultCategory")))
                        spinnerCategoryPortfoliolist.SetSelection(adapterCategoryList.GetPosition(appData.getKey("DefaultCategory")));

                    // Opens the dropdown as if the spinner had been tapped.
                    spinnerCategoryPortfoliolist.PerformClick();
                }

                //Remove Default space between arrow image and long dropdown values
                var view = (TextView)spinnerCategoryPortfoliolist.GetChildAt(0);
                if (view != null)
                {
                    view.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// A real category choice saves it and maps it to a CategoryID, then shows the progress
        /// dialog and awaits BindUnits, which updates DefaultUnit. It then reloads the chart with
        /// the resulting unit ID and category ID. The first event after LoadCategoryOptions only
        /// re-arms the flag. In both cases the spinner's own text is hidden and the selector
        /// layouts are raised.
        /// </summary>
        async void Category_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Spinner Sender = (Spinner)sender;
            // False only for the event caused by resetting the adapter or selection.
            if (isUserCategoryAction)
            {
                AppPreferences data = new AppPreferences(mContext);
 
                RelativeLayout ChartLayout = (RelativeLayout)rootView.FindViewById(Resource.Id.linearLayoutSiteGraph);
                TextView txtMainTitle = (TextView)rootView.FindViewById(Resource.Id.textViewMainTitle);
                ProgressBarIShowing(true);
                String selectedParam = ((Sender).GetItemAtPosition(e.Position)).ToString();
                // Empty selections and the placeholder entry neither save nor reload.
                if (!String.IsNullOrEmpty(selectedParam) && selectedParam != "-- Select Category --")
                {
                    rootView.FindViewById<TextView>(Resource.Id.leftTextView).Text = selectedParam;
                    data.saveKey("DefaultCategory", selectedParam);
                    String selectedItem = data.getKey("Sorting");
                    // Matches on trimmed names; with no match categoryId stays empty.
                    var categoryIds = CategoryObj.Where(x => x.DeviceCategory.Trim() == selectedParam.Trim());
                    string categoryId = "";
                    if (categoryIds.Count() != 0)
                    {
                        categoryId = categoryIds.FirstOrDefault().CategoryID.ToString();
                    }
                    ProgressBarIShowing(true);
                    if (!((HomeActivity)Activity).progressDialog.IsShowing)
                    {
                        ((HomeActivity)Activity).progressDialog.Show();
                    }


                    // Awaited so the unit list and DefaultUnit match the new category before the
                    // reload.
                    IsUnitsLoaded = await BindUnits(false);

                    if (IsUnitsLoaded)
                    {
                        string unit = string.Empty;
                        unit = data.getKey("DefaultUnit");
                        if (string.IsNullOrEmpty(unit))
                        {
                            unit = "";
                        }
                        else
                        {
                            // The stored unit name becomes its UnitID when a unit with that name
                            // exists in the list.
                            var unitIds = UnitsObjs.Where(x => x.UnitName == unit);
                            if (unitIds.Count() != 0)
                            {
                                unit = unitIds.FirstOrDefault().UnitID.ToString();
                            }
                        }

                        // The same unit value goes in as both unitId and unit, so this is not the
                        // default load and no defaults are overwritten.
                        LoadChartContents(unit, rootView, ChartLayout, selectedItem, unit, categoryId, txtMainTitle);
                    }
                }
            }
            else
            {
                // Re-arms the handler so the user's next choice reloads the chart.
                isUserCategoryAction = true;
            }

            // The spinner's selected-item view is hidden so only the separate label text shows.
            var textView = (TextView)Sender.GetChildAt(0);
            if (textView != null)
            {
                textView.Visibility = ViewStates.Gone;
            }
            // Raising the unit layout and then the category layout keeps both tappable layouts
            // above the spinners.
            rootView.FindViewById<RelativeLayout>(Resource.Id.linearLayoutUnit).BringToFront();
            rootView.FindViewById<RelativeLayout>(Resource.Id.linearLayoutCategory).BringToFront();
        }
        /// <summary>
        /// Fills the unit spinner from UnitsObjs, selects the stored default and opens the dropdown
        /// only when isOpen is true.
        /// </summary>
        public void LoadUnitOptions(Boolean isOpen)
        {
            try
            {
                // Cleared before the adapter changes, so the resulting ItemSelected event is
                // ignored.
                isUserUnitAction = false;

                // Units are copied and sorted by name.
                if (UnitsObjs != null && UnitsObjs.Count > 0)
                {
                    Units = UnitsObjs.Select(p => p.UnitName).ToList().OrderBy(m => m).ToList();
                }
                else
                {
                    // With no units the list holds one "No Data Available" entry; choosing it
                    // matches no unit, so the reload uses unit ID "0".
                    Units = new List<string>();
                    Units.Add("No Data Available");
                }

                Spinner spinnerUnitPortfoliolist = rootView.FindViewById<Spinner>(Resource.Id.spinnerUnits);

                var adapterUnitList = new PortfolioGraphFragment.UnitsSpinnerAdapter(Activity, Android.Resource.Layout.SimpleSpinnerDropDownItem, Units);
                adapterUnitList.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                spinnerUnitPortfoliolist.Adapter = adapterUnitList;

                AppPreferences appData = new AppPreferences(mContext);
                // Selects the position of the stored default unit, if one is stored.
                if (!string.IsNullOrWhiteSpace(appData.getKey("DefaultUnit")))
                    spinnerUnitPortfoliolist.SetSelection(adapterUnitList.GetPosition(appData.getKey("DefaultUnit")));
                //Open dropdown list
                if (isOpen)
                {
                    spinnerUnitPortfoliolist.PerformClick();
                }

                //Remove Default space between arrow image and long dropdown values
                var view = (TextView)spinnerUnitPortfoliolist.GetChildAt(0);
                if (view != null)
                {
                    view.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// A real unit choice saves it and shows it in the label. It maps the stored category and
        /// the chosen unit to IDs, each defaulting to "0" when no match exists, then reloads the
        /// chart. The first event after LoadUnitOptions only re-arms the flag.
        /// </summary>
        private void Unit_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Spinner Sender = (Spinner)sender;
            if (isUserUnitAction)
            {
                AppPreferences data = new AppPreferences(mContext);
                RelativeLayout ChartLayout = (RelativeLayout)rootView.FindViewById(Resource.Id.linearLayoutSiteGraph);
                TextView txtMainTitle = (TextView)rootView.FindViewById(Resource.Id.textViewMainTitle);
                ProgressBarIShowing(true);
                String selectedUnit = ((Sender).GetItemAtPosition(e.Position)).ToString();
                rootView.FindViewById<TextView>(Resource.Id.rightTextView).Text = selectedUnit;
                data.saveKey("DefaultUnit", selectedUnit);
                var graphType = data.getKey("Sorting");
                string selectedCategory = data.getKey("DefaultCategory");

                #region UnitGraphLoad
                // Matches the stored category name against DeviceCategory without trimming.
                var categoryIds = CategoryObj.Where(x => x.DeviceCategory == selectedCategory);
                string categoryId = "0";
                if (categoryIds.Count() != 0)
                {
                    categoryId = categoryIds.FirstOrDefault().CategoryID.ToString();
                }
                // Name-to-ID lookup in the list loaded by BindUnits.
                var unitIds = UnitsObjs.Where(x => x.UnitName == selectedUnit);
                string unitId = "0";
                if (unitIds.Count() != 0)
                {
                    unitId = unitIds.FirstOrDefault().UnitID.ToString();
                }
                ProgressBarIShowing(true);
                if (!((HomeActivity)this.Activity).progressDialog.IsShowing)
                {
                    ((HomeActivity)this.Activity).progressDialog.Show();
                }
                // Passes unitId as both the unit ID and the unit, so this reload does not
                // overwrite the defaults.
                LoadChartContents(unitId, rootView, ChartLayout, graphType, unitId, categoryId, txtMainTitle);

                #endregion
            }
            else
            {
                // Re-arms the handler for the next user choice.
                isUserUnitAction = true;
            }
            var textView = (TextView)Sender.GetChildAt(0);
            if (textView != null)
            {
                textView.Visibility = ViewStates.Gone;
            }
            rootView.FindViewById<RelativeLayout>(Resource.Id.linearLayoutUnit).BringToFront();
            rootView.FindViewById<RelativeLayout>(Resource.Id.linearLayoutCategory).BringToFront();
        }
        #endregion

        #region ProgressbarFunction
        private void ProgressBarIShowing(bool showing)
        {
        }
        /// <summary>
        /// Shows the no-data text and restores the host controls as the success path does, then
        /// decides which selectors to show. The screenshot button is disabled and the header
        /// decorations are hidden.
        /// </summary>
        private void NoDataException()
        {
            // Marks the site loaded, re-enables the host's spinners and dismisses its progress
            // dialog, so a failed load never leaves them locked.
            ProgressBarIShowing(false);
            ((MyApplication)Activity.Application).IsSiteLoaded = true;
            ((HomeActivity)this.Activity).spinnerPortfoliolist.Enabled = true;
            ((HomeActivity)this.Activity).spinnerSiteList.Enabled = true;
            ((HomeActivity)this.Activity).progressDialog.Dismiss();
            // The no-data text is shown first; the selector visibility below depends on the
            // current label text.
            rootView.FindViewById<TextView>(Resource.Id.textViewNoData).Visibility = ViewStates.Visible;
            // A label longer than one character keeps its selector visible. The "Category"
            // placeholder has eight characters and stays visible, while an empty label hides and
            // disables the selector.
            if (rootView.FindViewById<TextView>(Resource.Id.leftTextView).Text.Length > 1)
            {
                rootView.FindViewById<RelativeLayout>(Resource.Id.linearLayoutCategory).Visibility = ViewStates.Visible;
            }
            else
            {
                rootView.FindViewById<RelativeLayout>(Resource.Id.linearLayoutCategory).Visibility = ViewStates.Invisible;
                rootView.FindViewById<RelativeLayout>(Resource.Id.linearLayoutCategory).Enabled = false;
            }
            if (rootView.FindViewById<TextView>(Resource.Id.rightTextView).Text.Length > 1)
            {
                rootView.FindViewById<RelativeLayout>(Resource.Id.linearLayoutUnit).Visibility = ViewStates.Visible;
            }
            else
            {
                rootView.FindViewById<RelativeLayout>(Resource.Id.linearLayoutUnit).Visibility = ViewStates.Invisible;
                rootView.FindViewById<RelativeLayout>(Resource.Id.linearLayoutUnit).Enabled = false;
            }
            rootView.FindViewById<ImageView>(Resource.Id.linearImageCategory).Visibility = ViewStates.Visible;
            rootView.FindViewById<ImageView>(Resource.Id.linearImageUnit).Visibility = ViewStates.Visible;
            // Disabled because the no-data state offers no chart to capture; LoadChartContents
            // enables it again on the next load.
            ImageView ScreenCapture = rootView.FindViewById<ImageView>(Resource.Id.btnSscreenCapture);
            ScreenCapture.Enabled = false;

            rootView.FindViewById<View>(Resource.Id.view1).Visibility = ViewStates.Invisible;
            rootView.FindViewById<View>(Resource.Id.view2).Visibility = ViewStates.Invisible;
            rootView.FindViewById<TextView>(Resource.Id.textViewMonths).Visibility = ViewStates.Invisible;
            rootView.FindViewById<TextView>(Resource.Id.textViewSubHeading).Visibility = ViewStates.Invisible;
            ScreenCapture.Enabled = false;
        }
        #endregion
    }
}
