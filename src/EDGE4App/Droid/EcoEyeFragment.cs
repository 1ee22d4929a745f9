/*
 * Loads and shows one dashboard widget of usage and temperature data. When the view is created it
 * asks EcoEyeBL, asynchronously, for a display model built from the site, date, widget setup and
 * the host activity's login id. It then fills the header labels and builds a Telerik Cartesian
 * chart with up to four line series. Usage series share the left vertical axis and temperature
 * series share a right-hand one. Each point becomes an EcoEyeResult in a Java ArrayList, which
 * CategoryBinding and ValueBinding read back, and tapping the widget image opens the report URL
 * captured while loading.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using TorreRa.Ecoeye;
using TorreRa.Models;
using System.Collections.Generic;
using Android.Graphics;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes;

namespace EDGE4App.Droid
{
    public class EcoEyeFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Kept as a field because LoadEcoEyeWidget and the Bind methods keep looking up child
        /// views after OnCreateView has returned.
        /// </summary>
        public View view;
        /// <summary>
        /// Stays empty until BindTopGrid runs with available data, so until then the image click
        /// handler does nothing.
        /// </summary>
        string ReportUrl = string.Empty;
        EcoEyeBL objEcoEyeBL;

        public string portfolioId { get; set; }
        public string dateOfInterest { get; set; }
        public string siteRefNo { get; set; }
        public string DefaultName { get; set; }
        public int widgetSetUpId { get; set; }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);


            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            view = inflater.Inflate(Resource.Layout.ecoeye_widget, container, false);

            // Must exist before LoadEcoEyeWidget starts, because that method uses it before its
            // first await.
            objEcoEyeBL = new EcoEyeBL();
            // Not awaited, since the method is async void: OnCreateView returns the empty layout
            // at once and the widget fills itself in when the data arrives.
            LoadEcoEyeWidget();
            view.FindViewById<ImageView>(Resource.Id.ivREcoEyeWidget).Click += (s, e) => {

                if (!string.IsNullOrEmpty(ReportUrl))
                {
                    // An ACTION_VIEW intent with the parsed URI lets the system choose which
                    // installed app opens the report.
                    Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(ReportUrl));
                    Activity.StartActivity(intent);
                }
            };


            return view;
        }

        /// <summary>
        /// The try block covers only fetching and binding. Whether that succeeds, finds no data or
        /// throws, the widget counter, the dialog dismissal and the scroll reset below still run.
        /// </summary>
        public async void LoadEcoEyeWidget()
        {
            // Modal and not cancelable, so the user cannot interact until Dismiss runs at the end
            // of this method.
            var progressDialog = new Android.App.ProgressDialog(Activity, Android.App.AlertDialog.ThemeTraditional);
            progressDialog.SetMessage("Please wait...");
            progressDialog.SetCancelable(false);
            progressDialog.SetCanceledOnTouchOutside(false);
            progressDialog.Show();

            try
            {                

                // The cast requires the fragment to be hosted by HomeActivity, which supplies the
                // login id.
                var ecoEyeDisplayModel= await objEcoEyeBL.ConvertToEcoEyeDisplayModel(siteRefNo, dateOfInterest, widgetSetUpId, ((HomeActivity)this.Activity).loginId);

                // Set first so the name shows even without data; BindTopGrid replaces it with the
                // widget title when data is available.
                view.FindViewById<TextView>(Resource.Id.tvEcoEyeDefaultName).Text = DefaultName.ToUpper();

                if (ecoEyeDisplayModel.IsDataAvailable == true)
                {

                    // Invisible rather than Gone, so the label keeps its space in the layout.
                    view.FindViewById<TextView>(Resource.Id.tvNoRecord).Visibility = ViewStates.Invisible;

                    BindTopGrid(ecoEyeDisplayModel.topGridData);
                    BindChart(ecoEyeDisplayModel);

                }
                else
                {
                    view.FindViewById<TextView>(Resource.Id.tvNoRecord).Visibility = ViewStates.Visible;
                }
            }
            catch { }

            // The shared application object counts finished widgets. The count is capped at
            // WidgetNo, so with WidgetNo 5 it stops at 5 however many widgets finish.
            if (((MyApplication)Activity.Application).WidgetCount < ((MyApplication)Activity.Application).WidgetNo)
            {
                ((MyApplication)Activity.Application).WidgetCount++;
            }
            progressDialog.Dismiss();
            // The container fragment in mainLinearLayout is cast to WidgetLayoutFragment, and its
            // scroll view is sent back to the top once this widget has been filled.
            var s = FragmentManager.FindFragmentById(Resource.Id.mainLinearLayout);

            if (s != null)
            {
                ((WidgetLayoutFragment)s).mainScrollView.FullScroll(FocusSearchDirection.Up);             
            }
            
        }

        /// <summary>
        /// Only called when data is available, so the report URL and the comparison headers appear
        /// only in that case.
        /// </summary>
        private void BindTopGrid(EcoEyeTopGridDisplayModel topGridData)
        {
            view.FindViewById<TextView>(Resource.Id.tvEcoEyeDefaultName).Text = topGridData.WidgetTitle.ToUpper();

            // Fill URL to Open
            ReportUrl = topGridData.ReportURL;
          

            view.FindViewById<View>(Resource.Id.ecaheader1).Visibility = ViewStates.Visible;
            view.FindViewById<View>(Resource.Id.ecaheader2).Visibility = ViewStates.Visible;
            view.FindViewById<View>(Resource.Id.ecaheader3).Visibility = ViewStates.Visible;
            view.FindViewById<View>(Resource.Id.ecaheader4).Visibility = ViewStates.Visible;

            // Each label joins a date from the model with a fixed suffix, for example the report
            // date followed by " Usage".
            view.FindViewById<TextView>(Resource.Id.tvEcoEyeDateUsage).Text = topGridData.ReportDate + " Usage";
            view.FindViewById<TextView>(Resource.Id.tvPreviousEcoEyeDateUsage).Text = topGridData.CompareDate + " Usage";

            view.FindViewById<TextView>(Resource.Id.tvEcoEyeDateTemp).Text = topGridData.ReportDate + " Temp";
            view.FindViewById<TextView>(Resource.Id.tvPreviousEcoEyeDateTemp).Text = topGridData.CompareDate + " Temp";

        }

        private void BindChart(EcoEyeWidgetDisplayModel savingChartWidgetDat)
        {
            // Sets the units shown in the legend circles: kilowatts for usage and degrees Celsius
            // for temperature.
            view.FindViewById<TextView>(Resource.Id.tvCircleSKW).Text = "KW";
            view.FindViewById<TextView>(Resource.Id.tvCircleTemp).Text = "°C";
            view.FindViewById<TextView>(Resource.Id.tvLegenD1).Visibility = ViewStates.Gone;
            view.FindViewById<TextView>(Resource.Id.tvLegenD2).Visibility = ViewStates.Gone;

            // Initialize graph
            RadCartesianChartView chart = new RadCartesianChartView(Activity);

            // Initialize axes
            var verticalAxis1 = new LinearAxis();
            // The converter drops decimals from the axis labels; the right-hand axis uses the same
            // converter.
            verticalAxis1.LabelValueToStringConverter = new Helpers.Utils.LabelValueNoDecimalConverter();

            CategoricalAxis horizontalAxis1 = new CategoricalAxis();
            // Both categorical axes are hidden, so the lines are drawn without time labels.
            horizontalAxis1.ShowLabels = false;
            horizontalAxis1.Visible = false;

            chart.VerticalAxis = verticalAxis1;
            chart.HorizontalAxis = horizontalAxis1;

            CategoricalAxis horizontalAxis2 = new CategoricalAxis();
            horizontalAxis2.ShowLabels = false;
            horizontalAxis2.Visible = false;

            LinearAxis verticalAxis2 = new LinearAxis();
            // Putting the temperature axis on the right keeps its scale apart from the usage scale
            // on the left.
            verticalAxis2.HorizontalLocation = Com.Telerik.Widget.Chart.Engine.Axes.Common.AxisHorizontalLocation.Right;
            verticalAxis2.LabelValueToStringConverter = new Helpers.Utils.LabelValueNoDecimalConverter();

            // An empty list adds no series. If all four lists are empty the chart is still added,
            // with axes only.
            if (savingChartWidgetDat.ReportDateUsageSeries.Count > 0)
            {
                var lineSeries1 = new Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical.LineSeries();
                lineSeries1.CategoryBinding = new CategoryBinding();
                lineSeries1.ValueBinding = new ValueBinding();
                lineSeries1.Data = GetChartData(savingChartWidgetDat.ReportDateUsageSeries, "ReportData");
                lineSeries1.VerticalAxis = verticalAxis1;
                lineSeries1.HorizontalAxis = horizontalAxis1;
                // Turning off the palette makes the chart draw the explicit StrokeColor set below.
                lineSeries1.CanApplyPalette = false;
                lineSeries1.StrokeThickness = 6;
                lineSeries1.StrokeColor = Color.ParseColor("#FF0000"); // 255,0,0              

                chart.Series.Add(lineSeries1);

            }

            if (savingChartWidgetDat.SimilarPeriodSeries.Count > 0)
            {
                var lineSeries2 = new Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical.LineSeries();
                lineSeries2.CategoryBinding = new CategoryBinding();
                lineSeries2.ValueBinding = new ValueBinding();
                lineSeries2.Data = GetChartData(savingChartWidgetDat.SimilarPeriodSeries, "SimilarPeriod");
                lineSeries2.VerticalAxis = verticalAxis1;
                lineSeries2.HorizontalAxis = horizontalAxis1;
                lineSeries2.StrokeThickness = 6;

                lineSeries2.CanApplyPalette = false;
                lineSeries2.StrokeColor = Color.ParseColor("#48A9C9"); // 72,169,201

                chart.Series.Add(lineSeries2);
            }


            // Temperature series, on the second pair of axes
            if (savingChartWidgetDat.ReportDateTempSeries.Count > 0)
            {
                var lineSeries3 = new Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical.LineSeries();
                lineSeries3.CategoryBinding = new CategoryBinding();
                lineSeries3.ValueBinding = new ValueBinding();
                lineSeries3.Data = GetChartData(savingChartWidgetDat.ReportDateTempSeries, "ReportDateTempPeriod");
                // Temperature lines use the second axis pair and a thinner stroke (2, against 6
                // for usage).
                lineSeries3.VerticalAxis = verticalAxis2;
                lineSeries3.HorizontalAxis = horizontalAxis2;
                lineSeries3.CanApplyPalette = false;
                lineSeries3.StrokeThickness = 2;
                lineSeries3.StrokeColor = Color.ParseColor("#D2691E"); // 210,105,30

                chart.Series.Add(lineSeries3);
            }

            if (savingChartWidgetDat.SimilarPeriodTempSeries.Count > 0)
            {
                var lineSeries0 = new Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical.LineSeries();
                lineSeries0.CategoryBinding = new CategoryBinding();
                lineSeries0.ValueBinding = new ValueBinding();
                lineSeries0.Data = GetChartData(savingChartWidgetDat.SimilarPeriodTempSeries, "SimilarPeriodTempSeries");
                lineSeries0.VerticalAxis = verticalAxis2;
                lineSeries0.HorizontalAxis = horizontalAxis2;
                lineSeries0.StrokeThickness = 2;
                lineSeries0.CanApplyPalette = false;
                lineSeries0.StrokeColor = Color.ParseColor("#191970"); //25,25,112
                chart.Series.Add(lineSeries0);
            }

            // MatchParent in both directions makes the chart fill the ecalayoutChart container.
            ViewGroup.LayoutParams layoutParams = new ViewGroup.LayoutParams(
                ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

            // Add chart to given linear layout
            view.FindViewById<LinearLayout>(Resource.Id.ecalayoutChart).AddView(chart, layoutParams);
        }

        // Get Chart Data
        private Java.Util.ArrayList GetChartData(IList<TorreRa.Models.EcoEyeDataModel> data, string param)
        {
            // Only an empty param zeroes every value. The four names BindChart passes all keep the
            // real values, each turned into an int by Convert.ToInt32. A failing conversion is
            // caught by LoadEcoEyeWidget's catch.
            IList<EcoEyeResult> results = new List<EcoEyeResult>();

            for (int i = 0; i < data.Count; i++)
            {
                if (param == "")
                    results.Add(new EcoEyeResult(data[i].TimeInterval.ToString(), 0));
                else
                    results.Add(new EcoEyeResult(data[i].TimeInterval.ToString(), Convert.ToInt32(data[i].Value)));
            }
            // The chart takes its data as a Java collection, so the results are copied into a Java
            // ArrayList. This works because EcoEyeResult derives from Java.Lang.Object.
            var dataList = new Java.Util.ArrayList();
            foreach (var i in results)
            {
                dataList.Add(i);
            }
            return dataList;
        }

        // CategoryBinding
        public class CategoryBinding : Com.Telerik.Widget.Chart.Engine.Databinding.DataPointBinding
        {
            public override Java.Lang.Object GetValue(Java.Lang.Object p0)
            {
                // The "as" cast yields null for any item that is not an EcoEyeResult, and reading
                // TimeInterval then throws. This holds for every item bound through these classes.
                return (p0 as EcoEyeResult).TimeInterval;
            }
        }
        // ValueBinding
        public class ValueBinding : Com.Telerik.Widget.Chart.Engine.Databinding.DataPointBinding
        {
            public override Java.Lang.Object GetValue(Java.Lang.Object p0)
            {
                // The int is converted to a Java object for the chart engine and becomes the
                // point's height on its vertical axis.
                return (p0 as EcoEyeResult).Value;
            }
        }

        // Ecoeye result data
        public class EcoEyeResult : Java.Lang.Object
        {
            /// <summary>
            /// Used as the category, so points with equal TimeInterval strings fall into the same
            /// category on the hidden horizontal axis.
            /// </summary>
            public string TimeInterval { get; set; }
            public int Value { get; set; }
            public EcoEyeResult(string TimeInterval, int Value)
            {
                this.TimeInterval = TimeInterval;
                this.Value = Value;
            }
        }
    }
}
