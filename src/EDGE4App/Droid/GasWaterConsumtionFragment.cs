/*
 * Shows one site's water and gas consumption for a chosen month as two bar charts, each comparing
 * the current period with a reference period. Once the view is inflated, LoadWaterGasWidget
 * fetches the water data and then the gas data through SitePerformanceBL. It builds an inline
 * chart for each series whose values add up to more than zero, and shows a no-data label when
 * neither series has anything to plot. The fetched models stay in fields, and the expand button
 * reuses them to build the same charts again inside a larger AlertDialog. The popup's download
 * button saves that dialog layout as an image.
 */
using System;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using TorreRa.Models;
using Android.Support.V4.App;
using Android.Graphics;
using System.Linq;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart;
using Com.Telerik.Widget.Chart.Visualization.Behaviors;
using Com.Telerik.Widget.Primitives.Legend;

using ElectricityResult = EDGE4App.Droid.ElectricityConsumptionFragment.ElectricityResult;
using ChartResultDataBinding = EDGE4App.Droid.ElectricityConsumptionFragment.ChartResultDataBinding;

namespace EDGE4App.Droid
{
    /// <summary>
    /// Fragment that keeps the fetched data and the popup views in fields, so the inline widget and
    /// the expanded dialog can share them between callbacks.
    /// </summary>
    public class GasWaterConsumtionFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// The caller sets portfolioId, dateOfInterest and siteRefNo before the view is created; an
        /// empty portfolioId skips loading altogether.
        /// </summary>
        public string portfolioId { get; set; }
        /// <summary>
        /// Read with Convert.ToDateTime for the month label and also passed as text to the data
        /// fetch, so it must hold a parseable date.
        /// </summary>
        public string dateOfInterest { get; set; }
        public string siteRefNo { get; set; }
        /// <summary>
        /// Copied from the hosting HomeActivity when loading starts.
        /// </summary>
        public int loginId;
        public View view;
        /// <summary>
        /// Forwarded as the period flag to each ConvertToGraphData call.
        /// </summary>
        private bool isMonthly;

        private TorreRa.SitePerformance.SitePerformanceBL objSiteperformanceBL;

        public string DefaultName
        {
            get; set;
        }
        /// <summary>
        /// Set by LoadWaterGasWidget and read again by the expand click and by ShowInputDialog. If
        /// a fetch fails, the field is set to an empty model so that later IsDataAvailable checks
        /// still have an object to read.
        /// </summary>
        private TorreRa.Models.ElectricityDisplayModel siteGraphsWaterData, siteGraphsGasData;

        /// <summary>
        /// Replaced each time an inline gas chart is built; popup charts never assign it.
        /// </summary>
        public ChartTooltipBehavior tooltipBehaviorGas;

        /// <summary>
        /// Replaced each time an inline water chart is built; popup charts never assign it.
        /// </summary>
        public ChartTooltipBehavior tooltipBehaviorWater;

        /// <summary>
        /// Sum of current plus reference gas consumption; zero means the gas section has nothing to
        /// draw.
        /// </summary>
        double sumOfBothColumnSeriesGas = 0;

        /// <summary>
        /// The same sum for water, used together with the gas total in the final no-data test.
        /// </summary>
        double sumOfBothColumnSeries = 0;

        /// <summary>
        /// Root view of the currently open popup; BindCharts_popup and the download handler both
        /// look up views under it.
        /// </summary>
        View layoutPopUp;

        /// <summary>
        /// The popup dialog built by ShowInputDialog; each open creates a new one.
        /// </summary>
        private AlertDialog SimpleFieldEdit;

        /// <summary>
        /// The popup's download button, kept so its Click handler can be removed when the dialog is
        /// dismissed.
        /// </summary>
        private ImageView imagePopupView;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Inflates the widget layout, starts the async load when a portfolio is set, and wires the
        /// expand button.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // attachToRoot is false because the fragment manager attaches the returned view
            // itself.
            view = inflater.Inflate(Resource.Layout.GasWaterDashboardFragment, container, false);
            if (!string.IsNullOrEmpty(portfolioId))
            {
                objSiteperformanceBL = new TorreRa.SitePerformance.SitePerformanceBL();
                // The cast requires the host activity to be HomeActivity; any other host throws
                // InvalidCastException here.
                loginId = ((HomeActivity)Activity).loginId;
                LoadWaterGasWidget(dateOfInterest, isMonthly);
            }

            var ImageViewMaxWidget = view.FindViewById<ImageView>(Resource.Id.ImageViewMaxWidgetGasWater);
            // The expand button does nothing until the water model exists, which happens only
            // after the water fetch returns or fails. It then opens the popup only if either
            // series reports data.
            ImageViewMaxWidget.Click += delegate
            {
                if (siteGraphsWaterData != null)
                {
                    if (siteGraphsWaterData.IsDataAvailable || siteGraphsGasData.IsDataAvailable)
                    {
                        ShowInputDialog(dateOfInterest);
                    }
                }
            };
            return view;
        }

        /// <summary>
        /// Runs as async void, so callers cannot await it and exceptions thrown outside its try
        /// blocks are not returned to them. The water fetch finishes before the gas fetch starts.
        /// Each fetch has its own try, so a failure in one still lets the other draw, and the
        /// summary steps at the end run in either case.
        /// </summary>
        public async void LoadWaterGasWidget(string _dateOfInterest, bool _isMonthly)
        {
            // The progress dialog cannot be cancelled by the user; it is dismissed on both exit
            // paths below.
            ProgressDialog progress = new ProgressDialog(Activity, AlertDialog.ThemeTraditional);
            progress.SetMessage("Please wait...");
            progress.SetCancelable(false);
            progress.SetCanceledOnTouchOutside(false);
            progress.Show();

            // The totals are reset before fetching. If a fetch throws and the catch below reports
            // it, the no-data test still sees zero rather than the previous month's totals.
            sumOfBothColumnSeries = 0;
            sumOfBothColumnSeriesGas = 0;
            // Hidden at the start of each load; only the final test further down can show it
            // again.
            TextView textView = (TextView)view.FindViewById(Resource.Id.textViewNoDataAvailableTop);
            textView.Visibility = ViewStates.Invisible;


            // Removes the charts from any earlier load, so that loading another month replaces the
            // charts instead of adding to them.
            view.FindViewById<LinearLayout>(Resource.Id.linearLayoutGraphWater).RemoveAllViews();
            view.FindViewById<LinearLayout>(Resource.Id.linearLayoutGraphGas).RemoveAllViews();

            view.FindViewById<TextView>(Resource.Id.textViewGasWaterName).Text = "WATER & GAS";


            // Formats the month label, for example a date of 15 March 2019 becomes "Mar 19".
            view.FindViewById<TextView>(Resource.Id.textViewMonthName).Text = Convert.ToDateTime(_dateOfInterest).ToString("MMM yy");

            try
            {
                siteGraphsWaterData = await objSiteperformanceBL.ConvertToGraphData(siteRefNo, _dateOfInterest, 3, isMonthly);
                if (siteGraphsWaterData.IsDataAvailable)
                {
                    // Example: current values 10 and 30 plus reference values 25 and 35 give 40 +
                    // 60 = 100, which is above 0, so the water chart is drawn. If every value is 0
                    // the total stays 0 and the water section is hidden.
                    double xSeries = siteGraphsWaterData.CurrentConsumptionSeries.Sum(p => p.ConsumptionValue);
                    double ySeries = siteGraphsWaterData.RefConsumptionSeries.Sum(p => p.ConsumptionValue);

                    sumOfBothColumnSeries = xSeries + ySeries;
                    if (sumOfBothColumnSeries > 0)
                    {
                        LinearLayout waterLayout = view.FindViewById<LinearLayout>(Resource.Id.Linear_layout_water);
                        waterLayout.Visibility = ViewStates.Visible;
                        // BindCharts sets this label again right away in a two-line form.
                        view.FindViewById<TextView>(Resource.Id.textViewWater).Text = string.Format("Water ({0})", siteGraphsWaterData.UnitName);
                        BindCharts(siteGraphsWaterData, "Water");
                    }
                    else
                    {
                        textView = (TextView)view.FindViewById(Resource.Id.textViewGasWaterName);
                        textView.Visibility = ViewStates.Visible;
                        LinearLayout waterLayout = view.FindViewById<LinearLayout>(Resource.Id.Linear_layout_water);
                        waterLayout.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    textView = (TextView)view.FindViewById(Resource.Id.textViewGasWaterName);
                    textView.Visibility = ViewStates.Visible;
                    LinearLayout waterLayout = view.FindViewById<LinearLayout>(Resource.Id.Linear_layout_water);
                    waterLayout.Visibility = ViewStates.Gone;
                }
            }
            catch
            {
                // An empty model stands in for the failed fetch, so the final test and the expand
                // click can still read IsDataAvailable; the water total stays 0 from the reset.
                siteGraphsWaterData = new TorreRa.Models.ElectricityDisplayModel();
                Toast.MakeText(view.Context, view.Context.GetText(Resource.String.ErrorMessage), ToastLength.Long).Show();
            }

            try
            {
                // The gas branch mirrors the water branch above, but does not touch
                // textViewGasWaterName.
                siteGraphsGasData = await objSiteperformanceBL.ConvertToGraphData(siteRefNo, _dateOfInterest, 2, isMonthly);

                if (siteGraphsGasData.IsDataAvailable)
                {
                    double xSeries = siteGraphsGasData.CurrentConsumptionSeries.Sum(p => p.ConsumptionValue);
                    double ySeries = siteGraphsGasData.RefConsumptionSeries.Sum(p => p.ConsumptionValue);



                    sumOfBothColumnSeriesGas = xSeries + ySeries;



                    if (sumOfBothColumnSeriesGas > 0)
                    {
                        LinearLayout gasLayout = view.FindViewById<LinearLayout>(Resource.Id.Linear_layout_gas);
                        gasLayout.Visibility = ViewStates.Visible;

                        view.FindViewById<TextView>(Resource.Id.textViewGas).Text = string.Format("Gas ({0})", siteGraphsGasData.UnitName);
                        BindCharts(siteGraphsGasData, "Gas");
                    }
                    else
                    {
                        LinearLayout gasLayout = view.FindViewById<LinearLayout>(Resource.Id.Linear_layout_gas);
                        gasLayout.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    LinearLayout gasLayout = view.FindViewById<LinearLayout>(Resource.Id.Linear_layout_gas);
                    gasLayout.Visibility = ViewStates.Gone;
                }
            }
            catch
            {
                // As with water, an empty model replaces the failed gas result and the gas total
                // stays 0.
                siteGraphsGasData = new TorreRa.Models.ElectricityDisplayModel();
                Toast.MakeText(view.Context, view.Context.GetText(Resource.String.ErrorMessage), ToastLength.Long).Show();
            }

            // The label shows when neither model has data, or when both totals are 0. Example:
            // water reports data but sums to 0, and the gas fetch fails, leaving its total at 0.
            // The second condition holds, so the label appears.
            if (((!siteGraphsWaterData.IsDataAvailable) && (!siteGraphsGasData.IsDataAvailable)) || (sumOfBothColumnSeriesGas == 0 && sumOfBothColumnSeries == 0))
            {
                TextView textViewNoData;
                textViewNoData = (TextView)view.FindViewById(Resource.Id.textViewNoDataAvailableTop);
                textViewNoData.Visibility = ViewStates.Visible;
            }
            // Activity is null if the fragment was detached while a fetch was awaited; in that
            // case the method stops here, before it touches the Application object or the
            // FragmentManager.
            if (Activity == null)
            {
                progress.Dismiss();
                return;
            }
            // WidgetCount on the shared application object goes up once per finished load, but
            // never beyond WidgetNo.
            if (((MyApplication)Activity.Application).WidgetCount < ((MyApplication)Activity.Application).WidgetNo)
            {
                ((MyApplication)Activity.Application).WidgetCount = ((MyApplication)Activity.Application).WidgetCount + 1;
            }

            progress.Dismiss();
            // Scrolls the containing widget screen back to the top once loading is done; this cast
            // requires the fragment in Resource.Id.container to be a WidgetLayoutFragment.
            var fragment = FragmentManager.FindFragmentById(Resource.Id.container);
            if (fragment != null)
            { ((WidgetLayoutFragment)fragment).mainScrollView.FullScroll(FocusSearchDirection.Up); }
        }

        /// <summary>
        /// Any DataType other than "Water" is treated as gas. This method writes the two-line unit
        /// label and draws into the inline chart container.
        /// </summary>
        private void BindCharts(TorreRa.Models.ElectricityDisplayModel graphData, string DataType)
        {
            if (DataType == "Water")
            {
                view.FindViewById<TextView>(Resource.Id.textViewWater).Text = "Water \n(" + Convert.ToString(graphData.UnitName) + ")";
                LinearLayout linearLayout = view.FindViewById<LinearLayout>(Resource.Id.linearLayoutGraphWater);
                CreateGraphWater(graphData, linearLayout);
            }
            else
            {
                view.FindViewById<TextView>(Resource.Id.textViewGas).Text = "Gas \n(" + Convert.ToString(graphData.UnitName) + ")";
                LinearLayout linearLayout = view.FindViewById<LinearLayout>(Resource.Id.linearLayoutGraphGas);

                CreateGraphGas(graphData, linearLayout);
            }
        }

        /// <summary>
        /// Builds one clustered bar chart and adds it to layout. Inline, the chart is compact:
        /// small axis labels, no category labels, a vertical axis starting at 0, plus a tooltip and
        /// single selection. In the popup, the category labels are rotated to fit and no behaviours
        /// are added.
        /// </summary>
        private void CreateGraphWater(TorreRa.Models.ElectricityDisplayModel graphData, LinearLayout layout, bool IsPopup = false)
        {
            RadCartesianChartView chart = new RadCartesianChartView(Activity);
            if (IsPopup)
            {
                RadLegendView legendView = new RadLegendView(Activity);
                legendView.LegendProvider = chart;
            }
            LinearAxis leftAxis = new LinearAxis();
            // Value-axis labels go through the helper converter named for one decimal place.
            leftAxis.LabelValueToStringConverter = new Helpers.Utils.LabelValue1DecimalConverter();
            if (!IsPopup) leftAxis.LabelSize = 8.0f;
            CategoricalAxis bottomAxis = new CategoricalAxis();
            if (!IsPopup)
            {
                bottomAxis.ShowLabels = false;
                bottomAxis.ShowLine = true;
            }
            else bottomAxis.LabelFitMode = Com.Telerik.Widget.Chart.Engine.Axes.Common.AxisLabelFitMode.Rotate;

            // currentPeriodSeries holds the current-period data in #00A8E1, and refPeriodSeries
            // holds the reference data in #FFB60F. The popup legend colours must match these.
            BarSeries currentPeriodSeries = new BarSeries();
            currentPeriodSeries.ValueBinding = new ChartResultDataBinding("ConsumptionValue");
            // Both series bind by the property names of ElectricityResult, so GetChartData must
            // keep producing that type.
            currentPeriodSeries.CategoryBinding = new ChartResultDataBinding("DeviceCategory");
            currentPeriodSeries.Data = GetChartData(graphData.CurrentConsumptionSeries, "CurrentPeriod");
            currentPeriodSeries.CombineMode = Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Cluster;
            // Turning off the palette lets the fixed stroke and fill colours below take effect.
            currentPeriodSeries.CanApplyPalette = false;
            currentPeriodSeries.StrokeColor = (Int32)Color.ParseColor("#00A8E1");
            currentPeriodSeries.FillColor = (Int32)Color.ParseColor("#00A8E1");

            BarSeries refPeriodSeries = new BarSeries();
            refPeriodSeries.ValueBinding = new ChartResultDataBinding("ConsumptionValue");
            refPeriodSeries.CategoryBinding = new ChartResultDataBinding("DeviceCategory");
            refPeriodSeries.Data = GetChartData(graphData.RefConsumptionSeries, "RefPeriod");
            refPeriodSeries.CombineMode = Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Cluster;
            refPeriodSeries.CanApplyPalette = false;
            refPeriodSeries.StrokeColor = (Int32)Color.ParseColor("#FFB60F");
            refPeriodSeries.FillColor = (Int32)Color.ParseColor("#FFB60F");

            // Inline charts fix the value axis at 0; the popup leaves the minimum to the chart.
            if (!IsPopup) leftAxis.Minimum = 0;



            chart.VerticalAxis = leftAxis;
            chart.HorizontalAxis = bottomAxis;

            if (!IsPopup)
            {
                tooltipBehaviorWater = new ChartTooltipBehavior(base.Activity);
                // The tooltip content comes from the shared ContentAdapterToolTip helper instead
                // of the library's default styling.
                tooltipBehaviorWater.SetContentAdapter(new Helpers.ContentAdapterToolTip(base.Activity, false));
                tooltipBehaviorWater.ApplyDefaultStyles = false;
                chart.Behaviors.Add(tooltipBehaviorWater);


                var chartSelectionBehavior = new ChartSelectionBehavior();
                chartSelectionBehavior.DataPointsSelectionMode = Com.Telerik.Widget.Chart.Visualization.Behaviors.ChartSelectionMode.Single;
                chart.Behaviors.Add(chartSelectionBehavior);
            }


            // The order in which series are added sets their order within each category cluster.
            chart.Series.Add(refPeriodSeries);
            chart.Series.Add(currentPeriodSeries);


            var layoutParams = new ViewGroup.LayoutParams(
                ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.MatchParent
            );

            // The chart fills the container; since containers are cleared only before a load, a
            // second call on the same container adds a second chart.
            layout.AddView(chart, layoutParams);
        }
        /// <summary>
        /// Same construction as CreateGraphWater, except that the inline tooltip goes into
        /// tooltipBehaviorGas; changes to one method must be copied to the other for the two charts
        /// to match.
        /// </summary>
        private void CreateGraphGas(TorreRa.Models.ElectricityDisplayModel graphData, LinearLayout layout, bool IsPopup = false)
        {
            RadCartesianChartView chart = new RadCartesianChartView(Activity);
            if (IsPopup)
            {
                RadLegendView legendView = new RadLegendView(Activity);
                legendView.LegendProvider = chart;
            }
            LinearAxis leftAxis = new LinearAxis();
            leftAxis.LabelValueToStringConverter = new Helpers.Utils.LabelValue1DecimalConverter();
            if (!IsPopup) leftAxis.LabelSize = 8.0f;
            CategoricalAxis bottomAxis = new CategoricalAxis();
            if (!IsPopup)
            {
                bottomAxis.ShowLabels = false;
                bottomAxis.ShowLine = true;
            }
            else bottomAxis.LabelFitMode = Com.Telerik.Widget.Chart.Engine.Axes.Common.AxisLabelFitMode.Rotate;

            BarSeries currentPeriodSeries = new BarSeries();
            currentPeriodSeries.ValueBinding = new ChartResultDataBinding("ConsumptionValue");
            currentPeriodSeries.CategoryBinding = new ChartResultDataBinding("DeviceCategory");
            currentPeriodSeries.Data = GetChartData(graphData.CurrentConsumptionSeries, "CurrentPeriod");
            currentPeriodSeries.CombineMode = Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Cluster;
            currentPeriodSeries.CanApplyPalette = false;
            currentPeriodSeries.StrokeColor = (Int32)Color.ParseColor("#00A8E1");
            currentPeriodSeries.FillColor = (Int32)Color.ParseColor("#00A8E1");

            BarSeries refPeriodSeries = new BarSeries();
            refPeriodSeries.ValueBinding = new ChartResultDataBinding("ConsumptionValue");
            refPeriodSeries.CategoryBinding = new ChartResultDataBinding("DeviceCategory");
            refPeriodSeries.Data = GetChartData(graphData.RefConsumptionSeries, "RefPeriod");
            refPeriodSeries.CombineMode = Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Cluster;
            refPeriodSeries.CanApplyPalette = false;
            refPeriodSeries.StrokeColor = (Int32)Color.ParseColor("#FFB60F");
            refPeriodSeries.FillColor = (Int32)Color.ParseColor("#FFB60F");

            if (!IsPopup) leftAxis.Minimum = 0;



            chart.VerticalAxis = leftAxis;
            chart.HorizontalAxis = bottomAxis;

            if (!IsPopup)
            {
                tooltipBehaviorGas = new ChartTooltipBehavior(base.Activity);
                tooltipBehaviorGas.SetContentAdapter(new Helpers.ContentAdapterToolTip(base.Activity, false));
                tooltipBehaviorGas.ApplyDefaultStyles = false;
                chart.Behaviors.Add(tooltipBehaviorGas);


                var chartSelectionBehavior = new ChartSelectionBehavior();
                chartSelectionBehavior.DataPointsSelectionMode = Com.Telerik.Widget.Chart.Visualization.Behaviors.ChartSelectionMode.Single;
                chart.Behaviors.Add(chartSelectionBehavior);
            }


            chart.Series.Add(refPeriodSeries);
            chart.Series.Add(currentPeriodSeries);


            var layoutParams = new ViewGroup.LayoutParams(
                ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.MatchParent
            );

            layout.AddView(chart, layoutParams);
        }
        /// <summary>
        /// Builds a new popup from the cached models each time it opens. A section is shown
        /// whenever IsDataAvailable is true, without the sum test used inline, so a series that
        /// sums to 0 appears here while it is hidden in the widget.
        /// </summary>
        private void ShowInputDialog(string _dateOfInterest)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(Activity);

            // Inflated with a null parent because the AlertDialog provides the container through
            // SetView.
            layoutPopUp = Activity.LayoutInflater.Inflate(Resource.Layout.GasWaterFragmentPopup, null);

            ((TextView)layoutPopUp.FindViewById(Resource.Id.textViewGasWaterName)).Text = "WATER & GAS";

            imagePopupView = (ImageView)layoutPopUp.FindViewById(Resource.Id.ImageViewMaxWidgetGasWater);
            // Subscribed on every open and removed in the DismissEvent below, so a handler is
            // attached only while its dialog is showing.
            imagePopupView.Click += ImageViewDownload_Click;

            layoutPopUp.FindViewById<View>(Resource.Id.viewReferenceMonthColor).Visibility = ViewStates.Visible;

            layoutPopUp.FindViewById<View>(Resource.Id.viewCurrentMonthColor).Visibility = ViewStates.Visible;
            // Labels for the two colour swatches, which match the series colours used by the chart
            // builders.
            layoutPopUp.FindViewById<TextView>(Resource.Id.textViewReferenceMonth).Text = "Reference";

            layoutPopUp.FindViewById<TextView>(Resource.Id.textViewCurrentMonth).Text = "Current";

            ((TextView)layoutPopUp.FindViewById(Resource.Id.textViewMonthName)).Text = Convert.ToDateTime(_dateOfInterest).ToString("MMM yy");

            if (siteGraphsWaterData.IsDataAvailable)
            {
                LinearLayout waterLayout = (LinearLayout)layoutPopUp.FindViewById(Resource.Id.Linear_layout_water);
                waterLayout.Visibility = ViewStates.Visible;

                layoutPopUp.FindViewById<TextView>(Resource.Id.textViewWater).Text = string.Format("Water ({0})", siteGraphsWaterData.UnitName);
                // BindCharts_popup looks up views through layoutPopUp, so layoutPopUp must be
                // assigned before this call.
                BindCharts_popup(siteGraphsWaterData, "Water");
            }
            else
            {
                LinearLayout waterLayout = (LinearLayout)layoutPopUp.FindViewById(Resource.Id.Linear_layout_water);
                waterLayout.Visibility = ViewStates.Gone;
            }

            if (siteGraphsGasData.IsDataAvailable)
            {
                LinearLayout gasLayout = (LinearLayout)layoutPopUp.FindViewById(Resource.Id.Linear_layout_gas);
                gasLayout.Visibility = ViewStates.Visible;

                layoutPopUp.FindViewById<TextView>(Resource.Id.textViewGas).Text = string.Format("Gas ({0})", siteGraphsGasData.UnitName);
                BindCharts_popup(siteGraphsGasData, "Gas");
            }
            else
            {
                LinearLayout gasLayout = (LinearLayout)layoutPopUp.FindViewById(Resource.Id.Linear_layout_gas);
                gasLayout.Visibility = ViewStates.Gone;
            }


            builder.SetView(layoutPopUp);
            SimpleFieldEdit = builder.Create();

            // Detaches the download handler when the dialog closes, by back key, outside touch or
            // dismissal in code.
            SimpleFieldEdit.DismissEvent += delegate (object s, EventArgs e)
            {
                if (imagePopupView != null)
                {
                    imagePopupView.Click -= ImageViewDownload_Click;
                }

            };
            SimpleFieldEdit.Show();
        }

        /// <summary>
        /// Same as BindCharts, but it searches the popup layout and passes IsPopup true, giving
        /// rotated labels and no tooltip or selection.
        /// </summary>
        private void BindCharts_popup(TorreRa.Models.ElectricityDisplayModel graphData, string DataType)
        {
            if (DataType == "Water")
            {
                layoutPopUp.FindViewById<TextView>(Resource.Id.textViewWater).Text = "Water \n(" + Convert.ToString(graphData.UnitName) + ")";
                LinearLayout linearLayout = layoutPopUp.FindViewById<LinearLayout>(Resource.Id.linearLayoutGraphWater);
                CreateGraphWater(graphData, linearLayout, true);
            }
            else
            {
                layoutPopUp.FindViewById<TextView>(Resource.Id.textViewGas).Text = "Gas \n(" + Convert.ToString(graphData.UnitName) + ")";
                LinearLayout linearLayout = layoutPopUp.FindViewById<LinearLayout>(Resource.Id.linearLayoutGraphGas);
                CreateGraphGas(graphData, linearLayout, true);
            }


        }


        /// <summary>
        /// Saves the popup layout as an image named with "GasWater". Below API level 23
        /// (Marshmallow) it saves directly. From 23 on, it saves only when the permission helper
        /// returns true; otherwise nothing is saved in this call.
        /// </summary>
        void ImageViewDownload_Click(object sender, EventArgs e)
        {
            var _utils = new Helpers.Utils();
            if (Build.VERSION.SdkInt < BuildVersionCodes.M)
            {
                _utils.CreateSaveBitmapAsync(base.Activity, layoutPopUp, "GasWater");
            }
            else
            {
                if (_utils.CreateSaveBitmapPermissionAsync(base.Activity))
                    _utils.CreateSaveBitmapAsync(base.Activity, layoutPopUp, "GasWater");
            }
        }

        /// <summary>
        /// Turns the consumption list into a Java ArrayList of ElectricityResult in the same order,
        /// which is the form the chart series bind to. An empty list gives an empty chart series.
        /// An empty param keeps each category but sets every value to 0; any other param copies the
        /// consumption values.
        /// </summary>
        public Java.Util.ArrayList GetChartData(IList<ConsumptionModel> data, string param)
        {
            Java.Util.ArrayList resultData = new Java.Util.ArrayList();
            for (int i = 0; i < data.Count; i++)
            {
                ElectricityResult electricityResult;
                if (param == "")
                {
                    electricityResult = new ElectricityResult(data[i].DeviceCategory, 0);
                }
                else
                {
                    electricityResult = new ElectricityResult(data[i].DeviceCategory, data[i].ConsumptionValue);
                }
                resultData.Add(electricityResult);
            }

            return resultData;
        }
    }
}
