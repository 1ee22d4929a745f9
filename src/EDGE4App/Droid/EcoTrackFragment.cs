/*
 * Shows one EcoTrack widget as an area chart of actual readings against KPI values inside a host
 * tab. OnCreateView inflates the layout, creates the business-logic object and starts
 * LoadEcoTrackWidget without awaiting it, so the view is returned while data is still loading. The
 * loader fetches a display model and either hands it to BindChart or shows the no-data label. It
 * then raises the application's widget counter and scrolls the centre tab's scroll view to the
 * top. BindChart builds a Telerik cartesian chart whose points come from GetChartData, each
 * wrapped in EcoTrackResult so the nested binding classes can read its category and value.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;

using TorreRa.Models;
using TorreRa.EcoTrack;

using Com.Telerik.Widget.Chart.Visualization.CartesianChart;
using Com.Telerik.Widget.Chart.Engine.Databinding;
using Com.Telerik.Widget.Chart.Visualization.Behaviors;

namespace EDGE4App.Droid
{
    public class EcoTrackFragment : Android.Support.V4.App.Fragment
    {
        public View view;
        public string portfolioId { get; set; }
        private EcoTrackBL objEcoTrackBL;
        /// <summary>
        /// siteRefNo, widgetSetUpId, dateOfInterest and DefaultName are read by LoadEcoTrackWidget,
        /// which OnCreateView starts, so the host must set them before the view is created; a null
        /// DefaultName throws inside the try and ends in the no-data label.
        /// </summary>
        public string dateOfInterest { get; set; }
        public string siteRefNo { get; set; }
        public string DefaultName { get; set; }
        public int widgetSetUpId { get; set; }

        /// <summary>
        /// Stays empty until BindChart copies the model's report address, so the report button does
        /// nothing after a no-data or failed load.
        /// </summary>
        private string ReportUrl = string.Empty;

        /// <summary>
        /// Replaced with a new behavior on each BindChart call; it gives the chart tooltips whose
        /// content comes from ContentAdapterArea.
        /// </summary>
        public Com.Telerik.Widget.Chart.Visualization.Behaviors.ChartTooltipBehavior tooltipBehaviorLineEcoTrack
        {
            get;
            set;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            view = inflater.Inflate(Resource.Layout.EcoTrackFragLayout, container, false);

            // Must exist before LoadEcoTrackWidget runs, because the loader calls it right away.
            objEcoTrackBL = new EcoTrackBL();


            #region LOAD ECO TRACK DATA

            // The async void call is not awaited: it runs up to its first await, then OnCreateView
            // goes on to wire the click handler and return the view, and the rest of the load
            // resumes later.
            LoadEcoTrackWidget();

            #endregion


            #region ViewReport Click

            view.FindViewById<ImageView>(Resource.Id.imgViewReport).Click += (s, e) =>
            {
                // An empty or null ReportUrl means no chart has been bound, so no browser is
                // opened.
                if(!string.IsNullOrEmpty(ReportUrl))
                {
                    // ActionView with a parsed URI lets the system choose an app to show the
                    // report.
                    Intent browserIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(ReportUrl));
                    StartActivity(browserIntent);
                }
                
            };

            #endregion

            return view;
        }

        public async void LoadEcoTrackWidget()
        {
            // The dialog cannot be cancelled by back or outside touches, so the user waits until
            // the load dismisses it.
            var uiAlert = new ProgressDialog(Activity, Android.App.AlertDialog.ThemeTraditional);
            uiAlert.SetMessage("Please wait...");
            uiAlert.SetCancelable(false);
            uiAlert.SetCanceledOnTouchOutside(false);
            uiAlert.Show();

			try
			{
                                
				// Casts the host to HomeActivity to read the login id. Any other host makes this
				// null and throws, and the catch below shows the no-data message instead of a chart.
				var ecoTrackData = await objEcoTrackBL.ConvertToEcoTrackDisplayModel(siteRefNo,widgetSetUpId,dateOfInterest, (Activity as HomeActivity).loginId);
				
                // Placeholder title; BindChart overwrites it with the model's WidgetTitle when
                // data is available.
                view.FindViewById<TextView>(Resource.Id.txtEcoTrackWidgetTitle).Text = DefaultName.ToUpper();
                                				
				if (ecoTrackData.IsDataAvailable == true)
				{                    

                    view.FindViewById<TextView>(Resource.Id.txtSavingChartNoData).Visibility = ViewStates.Invisible;

					BindChart(ecoTrackData);

				}
				else
				{
                    
					view.FindViewById<TextView>(Resource.Id.txtSavingChartNoData).Visibility = ViewStates.Visible;

				}

			}
			catch
			{
                view.FindViewById<TextView>(Resource.Id.txtSavingChartNoData).Visibility = ViewStates.Visible;
			}


            // The fragment may be detached while the await is pending, leaving Activity null; the
            // dialog is then closed and the counter and scroll steps are skipped.
            if (Activity == null)
            {
                uiAlert.Dismiss();
                return;
            }
            var myApplication = Activity.Application as MyApplication;
            // The counter only rises while below WidgetNo, so with WidgetNo 4 a count of 4 stays 4
            // however many more widgets finish.
            if (myApplication.WidgetCount < myApplication.WidgetNo)
            {
                myApplication.WidgetCount++;
            }

            // The dialog is dismissed after the load, whether it succeeded or failed.
            uiAlert.Dismiss();


            // If the centre tab holds a fragment of another type, the cast gives null and no
            // scroll happens.
            var f = FragmentManager.FindFragmentById(Resource.Id.tabCenter) as WidgetLayoutFragment;
            if (f != null)
            {
                f.mainScrollView.FullScroll(FocusSearchDirection.Up);
            }
        }




        private void BindChart(EcoTrackWidgetDisplayModel savingChartWidgetDat)
        {
            view.FindViewById<TextView>(Resource.Id.txtSavingChartNoData).Visibility = ViewStates.Invisible;
            view.FindViewById<TextView>(Resource.Id.txtEcoTrackWidgetTitle).Text = savingChartWidgetDat.WidgetTitle;
            view.FindViewById<TextView>(Resource.Id.txtYAxisName).Text = savingChartWidgetDat.UntiName;
            view.FindViewById<TextView>(Resource.Id.txtOutputDate).Text = savingChartWidgetDat.DateRange;

            view.FindViewById<View>(Resource.Id.vLegendOne).Visibility = ViewStates.Visible;
            view.FindViewById<View>(Resource.Id.vLegendTwo).Visibility = ViewStates.Visible;

            view.FindViewById<TextView>(Resource.Id.lbl_ActualLegend).Text = "Actual";
            view.FindViewById<TextView>(Resource.Id.lbl_KPILegend).Text = "KPI";

            ReportUrl = savingChartWidgetDat.ReportURL;


            // A new chart is made on every call and added to the layout without removing earlier
            // ones, so binding twice shows two charts.
            var chart = new RadCartesianChartView(this.Activity);

            var verticalAxis = new Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes.LinearAxis();
            var horizontalAxis = new Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes.CategoricalAxis();

            // The category axis is hidden along with its labels, so only the value axis is drawn.
            horizontalAxis.ShowLabels = false;
            horizontalAxis.Visible = false;

            // Each series is added only when its list has points; an empty list leaves that series
            // out while its legend entry stays visible.
            if (savingChartWidgetDat.DeviceSeries.Count > 0)
            {
                var series1 = new Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical.AreaSeries();
                series1.CategoryBinding = new CategoryBinding();
                series1.ValueBinding = new ValueBinding();
                series1.Data = GetChartData(savingChartWidgetDat.DeviceSeries, "Device");
                series1.CanApplyPalette = false;
                // Stroke and fill share one ARGB value so the area and its outline match.
                series1.StrokeColor = (int)Android.Graphics.Color.ParseColor("#ccd4444a");
                series1.FillColor = (int)Android.Graphics.Color.ParseColor("#ccd4444a");
                series1.LegendTitle = "Actual";
                chart.Series.Add(series1);
            }

            if (savingChartWidgetDat.ProfileSeries.Count > 0)
            {
                var series2 = new Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical.AreaSeries();
                series2.CategoryBinding = new CategoryBinding();
                series2.ValueBinding = new ValueBinding();
                series2.Data = GetChartData(savingChartWidgetDat.ProfileSeries, "Profile");
                series2.CanApplyPalette = false;
                series2.StrokeColor = (int)Android.Graphics.Color.ParseColor("#cc84c103");
                series2.FillColor = (int)Android.Graphics.Color.ParseColor("#cc84c103");
                series2.LegendTitle = "KPI";
                chart.Series.Add(series2);
            }

            tooltipBehaviorLineEcoTrack = new Com.Telerik.Widget.Chart.Visualization.Behaviors.ChartTooltipBehavior(Activity);


            tooltipBehaviorLineEcoTrack.SetContentAdapter(new EDGE4App.Droid.Helpers.ContentAdapterArea(Activity));
            tooltipBehaviorLineEcoTrack.ApplyDefaultStyles = false;
            chart.Behaviors.Add(tooltipBehaviorLineEcoTrack);
            

            // Single mode lets only one data point be selected at a time.
            var selectionBehaviorOne = new ChartSelectionBehavior();
            selectionBehaviorOne.DataPointsSelectionMode = Com.Telerik.Widget.Chart.Visualization.Behaviors.ChartSelectionMode.Single;
            chart.Behaviors.Add(selectionBehaviorOne);



            chart.VerticalAxis = verticalAxis;
            chart.HorizontalAxis = horizontalAxis;

            // -1 is MATCH_PARENT, so the chart fills its container in both directions.
            var param = new ViewGroup.LayoutParams(-1, -1);
            view.FindViewById<LinearLayout>(Resource.Id.lnrLayoutEcoTrack).AddView(chart, param);
            
        }


        /// <summary>
        /// Builds the Java list the chart binds to, one EcoTrackResult per entry in input order,
        /// with TimeInterval turned into its string form as the category. An empty param makes
        /// every value 0 and keeps only the categories; any other text, such as the "Device" or
        /// "Profile" passed by BindChart, copies each entry's Value.
        /// </summary>
        private Java.Util.ArrayList GetChartData(IList<EcoTrackDataModel> data,string param)
        {
            var chartData = new Java.Util.ArrayList();
            for (int i = 0; i < data.Count; i++)
            {
                if(param == "")
                {
                    EcoTrackResult result = new EcoTrackResult(data[i].TimeInterval.ToString(), 0);
                    chartData.Add(result);
                }
                else
                {

                    EcoTrackResult result = new EcoTrackResult(data[i].TimeInterval.ToString(), data[i].Value);
                    chartData.Add(result);
                }

                
            }

            return chartData;
        }


        /// <summary>
        /// Derives from Java.Lang.Object so instances can be stored in a Java ArrayList and handed
        /// back to the bindings by the chart.
        /// </summary>
        public class EcoTrackResult : Java.Lang.Object
        {
            public string TimeInterval { get; set; }
            public double Value { get; set; }

            public EcoTrackResult(string TimeInterval, double Value)
            {
                this.TimeInterval = TimeInterval;
                this.Value = Value;
            }
        }

        public class CategoryBinding : DataPointBinding
        {
            public override Java.Lang.Object GetValue(Java.Lang.Object p0)
            {
                // The as cast gives null for any other item type, which then throws here.
                return (p0 as EcoTrackResult).TimeInterval;
            }
        }
        public class ValueBinding : DataPointBinding
        {

            public override Java.Lang.Object GetValue(Java.Lang.Object p0)
            {
                // The double is returned through Xamarin's implicit conversion to a Java object.
                return (p0 as EcoTrackResult).Value;
            }
        }
    }
}
