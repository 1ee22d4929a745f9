/*
 * Shows a site's electricity consumption as a clustered bar chart that compares a current series
 * with a reference series, inside a dashboard widget fragment. OnCreateView inflates the layout
 * and, when a portfolio id is set, fetches data through the site-performance business object in
 * LoadElectricityWidget, which then either draws the chart with BindChart or shows a no-data
 * message. Both charts turn consumption rows into ElectricityResult objects with GetChartData, and
 * ChartResultDataBinding pulls the category and value out of each one. The download icon reuses
 * the last fetched data in ShowInputDialog to build a larger popup chart, whose image button saves
 * the popup as a bitmap. The fetched data, the date and the popup view are kept in fields that
 * these steps share.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using TorreRa.SitePerformance;
using TorreRa.Models;
using System.Linq;
using Android.App;
using Com.Telerik.Widget.Chart.Visualization.Behaviors;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart;
using System.Collections.Generic;
using Com.Telerik.Widget.Chart.Engine.Databinding;
using Java.Util;
using Android.Graphics;
using Com.Telerik.Widget.Primitives.Legend;

namespace EDGE4App.Droid
{
    /// <summary>
    /// OnCreateView reads portfolioId when the view is built, and LoadElectricityWidget reads
    /// siteRefNo and DefaultName, so these public properties are set before the fragment's view is
    /// created.
    /// </summary>
    public class ElectricityConsumptionFragment : Android.Support.V4.App.Fragment
    {
        public int loginId;
        public View view;
        private SitePerformanceBL objSiteperformanceBL;
        private bool isMonthly;
        public string portfolioId { set; get; }
        public string dateOfInterest { set; get; }
        public string siteRefNo { set; get; }
        public string DefaultName { set; get; }

        ImageView imagePopupView;
        View layoutPopUp;
        AlertDialog SimpleFieldEdit;

        /// <summary>
        /// Holds the result of the last completed fetch; the download click, ShowInputDialog and
        /// its chart all read it instead of fetching again.
        /// </summary>
        ElectricityDisplayModel savingChartWidgetData;

        /// <summary>
        /// Derives from Java.Lang.Object so instances can be stored in the Java ArrayList that the
        /// chart series take as data and handed back to the binding.
        /// </summary>
        public class ElectricityResult : Java.Lang.Object
        {
            public string DeviceCategory { get; set; }
            public double ConsumptionValue { get; set; }

            public ElectricityResult(string DeviceCategory, double ConsumptionValue)
            {
                this.DeviceCategory = DeviceCategory;
                this.ConsumptionValue = ConsumptionValue;
            }
        }

        /// <summary>
        /// One binding class serves both axes: the property name given at construction decides
        /// whether GetValue returns the category text or the numeric value.
        /// </summary>
        public class ChartResultDataBinding : DataPointBinding
        {
            private string propertyName;
            public ChartResultDataBinding(string propertyName)
            {
                this.propertyName = propertyName;
            }
            /// <summary>
            /// The argument is cast to ElectricityResult, so only items built by GetChartData can
            /// pass through this binding.
            /// </summary>
            public override Java.Lang.Object GetValue(Java.Lang.Object p0)
            {
                if (this.propertyName == "DeviceCategory")
                {
                    return ((ElectricityResult)p0).DeviceCategory;
                }
                else
                {
                    // Any name other than "DeviceCategory" yields the value. Convert.ToInt32
                    // rounds to the nearest whole number with halves going to the even one, so
                    // 12.7 gives 13, 12.5 gives 12 and 13.5 gives 14; a value outside the int
                    // range throws OverflowException.
                    return Convert.ToInt32(((ElectricityResult)p0).ConsumptionValue);
                }
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            view = inflater.Inflate(Resource.Layout.ElectricityConsumptionFragment, container, false);

            // With a null or empty portfolioId nothing is fetched and the business object is not
            // created, so the layout appears exactly as inflated.
            if (!string.IsNullOrEmpty(portfolioId))
            {
                objSiteperformanceBL = new SitePerformanceBL();
                // The host is cast to HomeActivity to read its login id; hosting this fragment in
                // any other activity throws InvalidCastException here.
                this.loginId = ((HomeActivity)this.Activity).loginId;
                LoadElectricityWidget(dateOfInterest, isMonthly);
            }

            // The click opens the popup only once a fetch has finished and reported data. Before
            // the first fetch the field is null and the click does nothing.
            view.FindViewById<ImageView>(Resource.Id.imageViewDownloadElectricity).Click += (s, e) =>
            {
                if (savingChartWidgetData != null && savingChartWidgetData.IsDataAvailable)
                    ShowInputDialog(dateOfInterest);
            };

            return view;
        }



        /// <summary>
        /// async void: callers cannot await this method or catch its errors. Only code inside the
        /// try is protected, and the counter and scroll steps after it run only while attached.
        /// dateOfInterest is stored first so that the download button uses the month that was last
        /// requested.
        /// </summary>
        public async void LoadElectricityWidget(string _dateOfInterest, bool _isMonthly)
        {
            dateOfInterest = _dateOfInterest;
            ProgressDialog progressDialog = new ProgressDialog(Activity, AlertDialog.ThemeTraditional);
            progressDialog.SetMessage("Please wait...");
            progressDialog.SetCancelable(false);
            progressDialog.SetCanceledOnTouchOutside(false);
            progressDialog.Show();

            try
            {
                // The old chart and message are cleared before awaiting, so a reload never stacks
                // a second chart under the first.
                view.FindViewById<LinearLayout>(Resource.Id.linearLayoutElectricity).RemoveAllViews();
                view.FindViewById<TextView>(Resource.Id.textViewmessageEL).Visibility = ViewStates.Invisible;

                // If this await throws, the field keeps the previous result and the date label is
                // not updated, because control jumps straight to the catch.
                savingChartWidgetData = await objSiteperformanceBL.ConvertToGraphData(siteRefNo, _dateOfInterest, 1, _isMonthly);
                view.FindViewById<TextView>(Resource.Id.textDate).Text = Convert.ToDateTime(_dateOfInterest).ToString("MMM yy");
                if (savingChartWidgetData.IsDataAvailable)
                {
                    var sumCurrentValue = savingChartWidgetData.CurrentConsumptionSeries.Sum(p => p.ConsumptionValue);
                    var sumRefValue = savingChartWidgetData.RefConsumptionSeries.Sum(p => p.ConsumptionValue);

                    // The chart is drawn only when the combined total is positive. For example,
                    // current values [0, 0] with reference [0] sum to 0 and show the message,
                    // while current [5] with reference [0] sum to 5 and draw the chart.
                    if (sumCurrentValue + sumRefValue > 0)
                    {
                        BindChart(savingChartWidgetData);
                    }
                    else
                    {
                        view.FindViewById<TextView>(Resource.Id.textViewmessageEL).Visibility = ViewStates.Visible;
                        // DefaultName is upper-cased here, so it has to be non-null whenever the
                        // no-data path runs.
                        view.FindViewById<TextView>(Resource.Id.textDefaultName).Text = DefaultName.ToUpper();
                    }
                }
                else
                {
                    view.FindViewById<TextView>(Resource.Id.textViewmessageEL).Visibility = ViewStates.Visible;
                    view.FindViewById<TextView>(Resource.Id.textDefaultName).Text = DefaultName.ToUpper();
                }
            }
            catch
            {
                // On failure only the message is made visible; the default-name label keeps
                // whatever text it had.
                view.FindViewById<TextView>(Resource.Id.textViewmessageEL).Visibility = ViewStates.Visible;
            }


            // The fragment can be detached while the fetch is awaited. In that case only the
            // dialog is dismissed and the shared counter and scroll steps are skipped.
            if (this.Activity == null)
            {
                progressDialog.Dismiss();
                return;
            }
            // The counter lives on the application object and is shared with other widgets; it
            // rises by one per completed load but never past WidgetNo. For example, with WidgetNo
            // 4 a count of 3 becomes 4, and a further load leaves it at 4.
            if (((MyApplication)this.Activity.Application).WidgetCount < ((MyApplication)this.Activity.Application).WidgetNo)
            {
                ((MyApplication)this.Activity.Application).WidgetCount = ((MyApplication)this.Activity.Application).WidgetCount + 1;
            }

            progressDialog.Dismiss();
            // After each load the enclosing widget container is scrolled back to its top, if that
            // container fragment is present.
            Android.Support.V4.App.Fragment widgetContainer = FragmentManager.FindFragmentById(Resource.Id.widgetPortfolioContainer);
            if (widgetContainer != null)
            {
                ((WidgetLayoutFragment)widgetContainer).mainScrollView.FullScroll(FocusSearchDirection.Up);
            }
        }


        /// <summary>
        /// Replaced with a new instance on every BindChart call, so it refers to the tooltip of the
        /// most recently drawn chart.
        /// </summary>
        public Com.Telerik.Widget.Chart.Visualization.Behaviors.ChartTooltipBehavior tooltipBehaviorElectricity { get; set; }

        /// <summary>
        /// Builds a compact chart for the widget: value labels without decimals, hidden category
        /// labels, a tooltip and single-point selection. The chart is added into the container that
        /// LoadElectricityWidget emptied beforehand.
        /// </summary>
        private void BindChart(ElectricityDisplayModel savingChartWidgetDat)
        {
            view.FindViewById<TextView>(Resource.Id.textUnitlabelElectricity).Text = savingChartWidgetDat.UnitName;

            RadCartesianChartView chart = new RadCartesianChartView(base.Activity);

            Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes.LinearAxis verticalAxis = new Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes.LinearAxis();
            verticalAxis.LabelValueToStringConverter = new EDGE4App.Droid.Helpers.Utils.LabelValueNoDecimalConverter();
            verticalAxis.LabelSize = 8;

            Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes.CategoricalAxis horizontalAxis = new Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes.CategoricalAxis();
            // Category names are hidden in the small widget; only the popup chart shows them,
            // rotated to fit.
            horizontalAxis.ShowLabels = false;
            horizontalAxis.ShowLine = true;

            Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical.BarSeries barSeries = new Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical.BarSeries();
            barSeries.ValueBinding = new ChartResultDataBinding("ConsumptionValue");
            barSeries.CategoryBinding = new ChartResultDataBinding("DeviceCategory");
            barSeries.Data = GetChartData(savingChartWidgetDat.CurrentConsumptionSeries, "CurrentPeriod");
            // Cluster mode puts the current and reference bars for the same category side by side
            // rather than stacking them. Turning off the palette lets the fixed stroke and fill
            // colours take effect.
            barSeries.CombineMode = Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Cluster;
            barSeries.CanApplyPalette = false;
            barSeries.StrokeColor = (int)Color.ParseColor("#00A8E1");
            barSeries.FillColor = (int)Color.ParseColor("#00A8E1");

            Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical.BarSeries barSeries1 = new Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical.BarSeries();
            barSeries1.ValueBinding = new ChartResultDataBinding("ConsumptionValue");
            barSeries1.CategoryBinding = new ChartResultDataBinding("DeviceCategory");
            barSeries1.Data = GetChartData(savingChartWidgetDat.RefConsumptionSeries, "RefPeriod");
            barSeries1.CombineMode = Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Cluster;
            barSeries1.CanApplyPalette = false;
            barSeries1.StrokeColor = (int)Color.ParseColor("#FFB60F");
            barSeries1.FillColor = (int)Color.ParseColor("#FFB60F");


            chart.VerticalAxis = verticalAxis;
            chart.HorizontalAxis = horizontalAxis;
            tooltipBehaviorElectricity = new ChartTooltipBehavior(base.Activity);
            tooltipBehaviorElectricity.SetContentAdapter(new Droid.Helpers.ContentAdapterToolTip(base.Activity,false));
            tooltipBehaviorElectricity.ApplyDefaultStyles = false;
            chart.Behaviors.Add(tooltipBehaviorElectricity);


            ChartSelectionBehavior chartSelectionBehavior = new ChartSelectionBehavior();
            chartSelectionBehavior.DataPointsSelectionMode = Com.Telerik.Widget.Chart.Visualization.Behaviors.ChartSelectionMode.Single;
            chart.Behaviors.Add(chartSelectionBehavior);
            chart.Series.Add(barSeries1);
            chart.Series.Add(barSeries);
            ViewGroup.LayoutParams layoutParams = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

            view.FindViewById<LinearLayout>(Resource.Id.linearLayoutElectricity).AddView(chart, layoutParams);
        }

        /// <summary>
        /// Copies each consumption row into an ElectricityResult in list order. An empty param
        /// keeps every category but sets each value to 0; any other param copies the real value. An
        /// empty input list gives an empty ArrayList.
        /// </summary>
        private ArrayList GetChartData(IList<ConsumptionModel> data, System.String param) 
        {
            ArrayList objColl = new ArrayList();

            for (int i = 0; i < data.Count; i++)
            {
                ElectricityResult objChartResult;
                if (param == "")
                {
                    objChartResult = new ElectricityResult(data[i].DeviceCategory, 0);
                }
                else
                {
                    objChartResult = new ElectricityResult(data[i].DeviceCategory, data[i].ConsumptionValue);
                }

                objColl.Add(objChartResult);
            }



            return objColl;
        }




        /// <summary>
        /// Builds a larger copy of the widget chart in a dialog, with legend titles, rotated
        /// category labels and the requested month. It reads the stored savingChartWidgetData
        /// rather than taking the data as an argument.
        /// </summary>
        private void ShowInputDialog(string _dateOfInterest)
        {
            var builder = new AlertDialog.Builder(Activity);
            // The inflated popup is kept in a field because ImageViewDownload_Click captures this
            // same view as the saved image.
            layoutPopUp = Activity.LayoutInflater.Inflate(Resource.Layout.CustomPopup, null);

            ((TextView)layoutPopUp.FindViewById(Resource.Id.textDateCP)).Text = "ELECTRICITY";
            ((TextView)layoutPopUp.FindViewById(Resource.Id.textUnitlabelElectricity)).Text = savingChartWidgetData.UnitName;


            // Each opening inflates a new popup, so the handler is attached once to a new image
            // view every time.
            imagePopupView = (ImageView)layoutPopUp.FindViewById(Resource.Id.imageViewDownload);
            imagePopupView.Click += ImageViewDownload_Click;
            RadCartesianChartView chart = new RadCartesianChartView(base.Activity);
            RadLegendView legendView = new RadLegendView(base.Activity);
            legendView.LegendProvider = chart;

            Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes.LinearAxis verticalAxis = new Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes.LinearAxis();
            verticalAxis.LabelValueToStringConverter = new EDGE4App.Droid.Helpers.Utils.LabelValueNoDecimalConverter();

            Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes.CategoricalAxis horizontalAxis = new Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes.CategoricalAxis();

            layoutPopUp.FindViewById<View>(Resource.Id.viewRef).Visibility = ViewStates.Visible;
            layoutPopUp.FindViewById<View>(Resource.Id.viewCurrent).Visibility = ViewStates.Visible;
            layoutPopUp.FindViewById<TextView>(Resource.Id.textReference).Text = "Reference";
            layoutPopUp.FindViewById<TextView>(Resource.Id.textCurrent).Text = "Current";
            layoutPopUp.FindViewById<TextView>(Resource.Id.textviewdateptnamepopup).Text = Convert.ToDateTime(_dateOfInterest).ToString("MMM yy");


            horizontalAxis.LabelFitMode = Com.Telerik.Widget.Chart.Engine.Axes.Common.AxisLabelFitMode.Rotate;

            Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical.BarSeries barSeries = new Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical.BarSeries();
            barSeries.ValueBinding = new ChartResultDataBinding("ConsumptionValue");
            barSeries.CategoryBinding = new ChartResultDataBinding("DeviceCategory");
            barSeries.Data = GetChartData(savingChartWidgetData.CurrentConsumptionSeries, "CurrentPeriod");
            barSeries.CombineMode = Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Cluster;
            barSeries.LegendTitle = "Current";
            barSeries.CanApplyPalette = false;
            barSeries.StrokeColor = (int)Color.ParseColor("#00A8E1");
            barSeries.FillColor = (int)Color.ParseColor("#00A8E1");

            Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical.BarSeries barSeries1 = new Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical.BarSeries();
            barSeries1.ValueBinding = new ChartResultDataBinding("ConsumptionValue");
            barSeries1.CategoryBinding = new ChartResultDataBinding("DeviceCategory");
            barSeries1.Data = GetChartData(savingChartWidgetData.RefConsumptionSeries, "RefPeriod");
            barSeries1.CombineMode = Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Cluster;
            barSeries1.LegendTitle = "Reference";
            barSeries1.CanApplyPalette = false;
            barSeries1.StrokeColor = (int)Color.ParseColor("#FFB60F");
            barSeries1.FillColor = (int)Color.ParseColor("#FFB60F");


            chart.VerticalAxis = verticalAxis;
            chart.HorizontalAxis = horizontalAxis;



            chart.Series.Add(barSeries1);
            chart.Series.Add(barSeries);


            LinearLayout chartLayoutPopup = (LinearLayout)layoutPopUp.FindViewById(Resource.Id.linearLayoutElectricity);
            chartLayoutPopup.RemoveAllViews();

            ViewGroup.LayoutParams layoutParams = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

            chartLayoutPopup.AddView(chart, layoutParams);
            builder.SetView(layoutPopUp);

            SimpleFieldEdit = builder.Create();
            // Detaching the handler when the dialog closes leaves the popup's image view with no
            // subscription back to this fragment.
            SimpleFieldEdit.DismissEvent += (s, e) =>
            {
                if (imagePopupView != null)
                {
                    imagePopupView.Click -= ImageViewDownload_Click;
                }
            };
            SimpleFieldEdit.Show();


        }

        /// <summary>
        /// Saves the popup's current layout as an image under the name "Electricity", using the
        /// layout kept by ShowInputDialog.
        /// </summary>
        private void ImageViewDownload_Click(object sender, EventArgs e)
        {
            var objCommon = new EDGE4App.Droid.Helpers.Utils();
            // Below Android 6.0 (API 23) storage permission is granted at install time, so the
            // image is saved right away without a check.
            if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.M)
            {
                objCommon.CreateSaveBitmapAsync(base.Activity, layoutPopUp, "Electricity");
            }
            else
            {
                // From API 23 on, the image is saved only if the helper reports permission as
                // granted; otherwise the click does nothing.
                bool isPermissionGranted = objCommon.CreateSaveBitmapPermissionAsync(base.Activity);
                if (isPermissionGranted)
                {
                    objCommon.CreateSaveBitmapAsync(base.Activity, layoutPopUp, "Electricity");
                }
            }


        }


    }
}
