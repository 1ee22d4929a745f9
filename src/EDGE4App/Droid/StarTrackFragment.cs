/*
 * Shows a line chart of up to five target series for one site and widget setup, plus a download
 * button that opens the report link. The host sets the public properties, then OnCreateView
 * inflates the layout and starts the asynchronous load without waiting for it. The load asks
 * StarTrackBL for a display model, then either binds the chart and labels or shows the no-data
 * text. GetChartData turns each model list into a Java list of StarTrackResult items, which the
 * two binding classes read as category and value for each chart point. After loading, it adds one
 * to the application's widget count and scrolls the home layout to the top.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Com.Telerik.Widget.Chart.Engine.Databinding;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical;
using Java.Lang;
using TorreRa.Models;
using TorreRa.StarTrack;

namespace EDGE4App.Droid
{
    public class StarTrackFragment : Android.Support.V4.App.Fragment
    {
        public View view;
        private StarTrackBL objstarTrackBL;
        /// <summary>
        /// siteRefNo, widgetSetUpId, dateOfInterest and DefaultName are read during the load
        /// started from OnCreateView, so they must be set before the view is created.
        /// </summary>
        public string portfolioId { get; set; }
        public string dateOfInterest { get; set; }
        public string siteRefNo { get; set; }
        public string DefaultName { get; set; }
        public int widgetSetUpId { get; set; }
        /// <summary>
        /// Stays empty until a load returns data, so tapping download earlier does nothing.
        /// </summary>
        private string ReportUrl = string.Empty;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            view = inflater.Inflate(Resource.Layout.starTrack, container, false);

            // The chart area stays hidden until a load confirms that data is available.
            view.FindViewById<LinearLayout>(Resource.Id.layoutSetup).Visibility = ViewStates.Invisible;

            objstarTrackBL = new StarTrackBL();

            // Async void: OnCreateView returns the view at once while the data is still loading.
            LoadStarTrackWidget();

            view.FindViewById<ImageView>(Resource.Id.btnDwnld).Click += (s, e) =>
            {
                if (!string.IsNullOrEmpty(ReportUrl))
                {
                    Intent i = new Intent(Intent.ActionView, Android.Net.Uri.Parse(ReportUrl));
                    Activity.StartActivity(i);
                }
            };
            return view;
        }

        /// <summary>
        /// Shows a non-cancelable progress dialog, loads the display model and switches between
        /// chart and no-data views. The dialog is dismissed whether the load succeeds or throws.
        /// </summary>
        public async void LoadStarTrackWidget()
        {
            ProgressDialog dialog = new ProgressDialog(Activity, AlertDialog.ThemeTraditional);
            dialog.SetMessage("Please wait...");
            dialog.SetCancelable(false);
            dialog.SetCanceledOnTouchOutside(false);
            dialog.Show();
            try
            {
                // A null DefaultName throws here; the catch below drops it, so nothing is loaded
                // and the dialog just closes.
                view.FindViewById<TextView>(Resource.Id.txtInfoHeader).Text = DefaultName.ToUpper();
                // The host must be a HomeActivity, because the login id is read from it; any other
                // host makes this cast throw into the catch.
                StarTrackWidgetDisplayModel StarTrackData = await objstarTrackBL.ConvertToStarTrackDisplayModel(siteRefNo, widgetSetUpId, dateOfInterest, ((HomeActivity)Activity).loginId);
                if (StarTrackData.IsDataAvailable)
                {
                    ReportUrl = StarTrackData.ReportURL;
                    view.FindViewById<TextView>(Resource.Id.txtInfoContent).Visibility = ViewStates.Invisible;
                    view.FindViewById<LinearLayout>(Resource.Id.layoutSetup).Visibility = ViewStates.Visible;
                    BindChartAndLabels(StarTrackData);
                }
                else
                {
                    view.FindViewById<TextView>(Resource.Id.txtInfoContent).Visibility = ViewStates.Visible;
                    view.FindViewById<LinearLayout>(Resource.Id.layoutSetup).Visibility = ViewStates.Invisible;
                }
            }
            catch { }
            dialog.Dismiss();

            // After the await the fragment may have been detached, in which case Activity is null
            // and the bookkeeping below is skipped.
            if (Activity == null)
            {
                return;
            }
            // Counts this widget as loaded but never lets WidgetCount pass WidgetNo; for example,
            // with WidgetNo 3 and WidgetCount 3 it stays 3.
            if (((MyApplication)Activity.Application).WidgetCount < ((MyApplication)Activity.Application).WidgetNo)
            {
                ((MyApplication)Activity.Application).WidgetCount++;
            }
            // The home content fragment is cast to WidgetLayoutFragment and scrolled to the top,
            // so the page does not stay where the loading widgets pushed it.
            Android.Support.V4.App.Fragment myFragment = FragmentManager.FindFragmentById(Resource.Id.includedHomeContentLayout);
            if (myFragment != null)
            {
                ((WidgetLayoutFragment)myFragment).mainScrollView.FullScroll(FocusSearchDirection.Up);
            }
        }

        /// <summary>
        /// Fills the date and legend labels, builds a new Telerik cartesian chart and appends it to
        /// layoutChartView. Any exception stops binding before the chart is added, leaving the area
        /// without a chart.
        /// </summary>
        private void BindChartAndLabels(StarTrackWidgetDisplayModel starTrackData)
        {
            try
            {
                view.FindViewById<TextView>(Resource.Id.txtDate).Text = starTrackData.DateRange;
                view.FindViewById<TextView>(Resource.Id.txtpreviewYear).Text = "Previous Year";
                view.FindViewById<TextView>(Resource.Id.txtMA).Text = "Moving Annual Total";
                view.FindViewById<TextView>(Resource.Id.txtTarget1).Text = "Target1";
                view.FindViewById<TextView>(Resource.Id.txtTarget2).Text = "Target2";
                view.FindViewById<TextView>(Resource.Id.txtTarget3).Text = "Target3";
                view.FindViewById<TextView>(Resource.Id.txtDesc).Text = "";
                RadCartesianChartView chart = new RadCartesianChartView(Activity);
                // The vertical axis shows values without its line or tick marks; the horizontal
                // category axis is fully hidden.
                LinearAxis vertAxis = new LinearAxis();
                vertAxis.ShowLine = false;
                vertAxis.TickColor = Android.Graphics.Color.Transparent;
                vertAxis.TickThickness = 0;
                CategoricalAxis horizAxis = new CategoricalAxis();
                horizAxis.ShowLabels = false;
                horizAxis.Visible = false;
                // Series is indexed 0 to 4, so it needs at least five entries; a shorter list
                // throws and the catch ends binding.
                if (starTrackData.Series[0] != null && starTrackData.Series[0].Count > 0)
                {
                    LineSeries lineSeriesTarget1 = new LineSeries();
                    lineSeriesTarget1.CategoryBinding = new CategoryBinding();
                    lineSeriesTarget1.ValueBinding = new ValueBinding();
                    lineSeriesTarget1.Data = GetChartData(starTrackData.Series[0], "Target1");
                    lineSeriesTarget1.CanApplyPalette = false;
                    lineSeriesTarget1.StrokeThickness = 2;
                    lineSeriesTarget1.StrokeColor = (Color.ParseColor("#d4444a"));
                    chart.Series.Add(lineSeriesTarget1);
                }
                if (starTrackData.Series[1] != null && starTrackData.Series[1].Count > 0)
                {
                    LineSeries lineSeriesTarget2 = new LineSeries();
                    lineSeriesTarget2.CategoryBinding = new CategoryBinding();
                    lineSeriesTarget2.ValueBinding = new ValueBinding();
                    lineSeriesTarget2.Data = GetChartData(starTrackData.Series[1], "Target2");
                    lineSeriesTarget2.CanApplyPalette = false;
                    lineSeriesTarget2.StrokeThickness = 2;
                    lineSeriesTarget2.StrokeColor = (Color.ParseColor("#458B00"));
                    chart.Series.Add(lineSeriesTarget2);
                }
                // Series 0 and 1 only add lines, but series 2 to 4 also show or collapse their
                // legend rows, layoutTarget3 to layoutTarget5, so empty targets leave no gap.
                if (starTrackData.Series[2] != null && starTrackData.Series[2].Count > 0)
                {
                    view.FindViewById<LinearLayout>(Resource.Id.layoutTarget3).Visibility = ViewStates.Visible;
                    LineSeries lineSeriesTarget3 = new LineSeries();
                    lineSeriesTarget3.CategoryBinding = new CategoryBinding();
                    lineSeriesTarget3.ValueBinding = new ValueBinding();
                    lineSeriesTarget3.Data = GetChartData(starTrackData.Series[2], "Target3");
                    lineSeriesTarget3.CanApplyPalette = false;
                    lineSeriesTarget3.StrokeThickness = 2;
                    lineSeriesTarget3.StrokeColor = (Color.ParseColor("#5EBBFB"));
                    chart.Series.Add(lineSeriesTarget3);
                }
                else
                {
                    view.FindViewById<LinearLayout>(Resource.Id.layoutTarget3).Visibility = ViewStates.Gone;
                }
                if (starTrackData.Series[3] != null && starTrackData.Series[3].Count > 0)
                {
                    view.FindViewById<LinearLayout>(Resource.Id.layoutTarget4).Visibility = ViewStates.Visible;
                    LineSeries lineSeriesTarget4 = new LineSeries();
                    lineSeriesTarget4.CategoryBinding = new CategoryBinding();
                    lineSeriesTarget4.ValueBinding = new ValueBinding();
                    lineSeriesTarget4.Data = GetChartData(starTrackData.Series[3], "Target4");
                    lineSeriesTarget4.CanApplyPalette = false;
                    lineSeriesTarget4.StrokeThickness = 2;
                    lineSeriesTarget4.StrokeColor = (Color.ParseColor("#6C62C8"));
                    chart.Series.Add(lineSeriesTarget4);
                }
                else
                {
                    view.FindViewById<LinearLayout>(Resource.Id.layoutTarget4).Visibility = ViewStates.Gone;
                }
                if (starTrackData.Series[4] != null && starTrackData.Series[4].Count > 0)
                {
                    view.FindViewById<LinearLayout>(Resource.Id.layoutTarget5).Visibility = ViewStates.Visible;
                    LineSeries lineSeriesTarget5 = new LineSeries();
                    lineSeriesTarget5.CategoryBinding = new CategoryBinding();
                    lineSeriesTarget5.ValueBinding = new ValueBinding();
                    lineSeriesTarget5.Data = GetChartData(starTrackData.Series[4], "Target5");
                    lineSeriesTarget5.CanApplyPalette = false;
                    lineSeriesTarget5.StrokeThickness = 2;
                    lineSeriesTarget5.StrokeColor = (Color.ParseColor("#FDB265"));
                    chart.Series.Add(lineSeriesTarget5);
                }
                else
                {
                    view.FindViewById<LinearLayout>(Resource.Id.layoutTarget5).Visibility = ViewStates.Gone;
                }
                // The value range comes from the model rather than from the plotted points.
                vertAxis.Minimum = starTrackData.MinScale;
                vertAxis.Maximum = starTrackData.MaxScale;
                chart.VerticalAxis = vertAxis;
                chart.HorizontalAxis = horizAxis;
                ViewGroup.LayoutParams chartParams = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                // Each call adds another chart view, so this relies on being called once per
                // inflated view.
                view.FindViewById<LinearLayout>(Resource.Id.layoutChartView).AddView(chart);
            }
            catch { }
        }

        /// <summary>
        /// Telerik calls GetValue for each item in a series' Data; the item must be a
        /// StarTrackResult or the cast throws.
        /// </summary>
        public class CategoryBinding : DataPointBinding
        {
            public override Object GetValue(Object p0)
            {
                return ((StarTrackResult)p0).TimeInterval;
            }
        }

        public class ValueBinding : DataPointBinding
        {
            public override Object GetValue(Object p0)
            {
                return ((StarTrackResult)p0).Value;
            }
        }

        /// <summary>
        /// Derives from Java.Lang.Object so instances can be stored in the Java ArrayList used as
        /// series data.
        /// </summary>
        public class StarTrackResult : Java.Lang.Object
        {
            public string TimeInterval
            {
                get;
                set;
            }
            public double Value
            {
                get;
                set;
            }
            public StarTrackResult(string TimeInterval, double Value)
            {
                this.TimeInterval = TimeInterval;
                this.Value = Value;
            }
        }

        /// <summary>
        /// Makes one StarTrackResult per model item, in order, using TimeInterval's string form as
        /// the category. For example, one item with TimeInterval 1 and Value 5.2 and param
        /// "Target1" gives a list holding ("1", 5.2).
        /// </summary>
        private Java.Util.ArrayList GetChartData(IList<StarTrackDataModel> data, string param)
        {
            Java.Util.ArrayList arrayList = new Java.Util.ArrayList();
            for (int i = 0; i < data.Count; i++)
            {
                StarTrackResult trackResult;
                // An empty param gives zero values for every point, a flat line on the same
                // categories; the calls in this class always pass a target name, so they get the
                // real values.
                if (param == "")
                {
                    trackResult = new StarTrackResult(data[i].TimeInterval.ToString(), 0);
                }
                else
                {
                    trackResult = new StarTrackResult(data[i].TimeInterval.ToString(), data[i].Value);
                }
                arrayList.Add(trackResult);
            }
            return arrayList;
        }
    }
}
