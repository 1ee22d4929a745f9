/*
 * Shows how many alerts for one portfolio and site were reviewed and how many are open, as counts
 * and a half-pie chart, and lets the user save the panel as an image. OnCreate takes the view
 * model from the application object. OnCreateView inflates the layout and starts LoadEcoALerts.
 * When a summary arrives, LoadEcoALerts fills in the counts and calls GenerateGraph, which uses
 * InitData to build the chart's two data points. The fetch reads portfolioId and siteRefNo, so
 * they need values before the view is created.
 */
using System;
using Android.App;
using Android.OS;
using Com.Telerik.Widget.Chart.Visualization.Behaviors;
using Com.Telerik.Widget.Chart.Visualization.PieChart;
using Android.Graphics;
using EDGE4App.Droid.Helpers;
using Java.Util;
using System.Collections.Generic;
using TorreRa.ViewModels;
using Android.Views;
using Android.Widget;
using TorreRa.Models;

namespace EDGE4App.Droid
{
    public class RennerenSummaryFragment : Android.Support.V4.App.Fragment
    {
        public int loginId;
        public View view;
        private WidgetViewModel widgetViewModel;

        public string portfolioId { get; set; }

        public string dateOfInterest { get; set; }

        public string siteRefNo { get; set; }

        public string DefaultName { get; set; }

        private RennerenSummaryModel rennerenSummary;

        private ArrayList RennerenSummaryResults;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The view model comes from the application object rather than being created here, so
            // the host's Application must be a MyApplication.
            widgetViewModel = (Activity.Application as MyApplication).WidgetViewModel;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // The view is kept in a field because LoadEcoALerts and GenerateGraph look up all
            // their controls through it after the await.
            view = inflater.Inflate(Resource.Layout.RennerenSummary, container, false);
            TextView RennerenSummaryDescription = view.FindViewById<TextView>(Resource.Id.renneren_summary_description);
            // Shows the date 30 days before now as a two-digit day, an abbreviated month name and
            // a two-digit year.
            RennerenSummaryDescription.Text = "Since " + DateTime.Now.AddDays(-30).ToString("dd MMM yy");

            // This call is not awaited, so OnCreateView returns the view while the fetch is still
            // pending and the controls are filled in later.
            LoadEcoALerts();

            view.FindViewById<ImageView>(Resource.Id.renneren_summary_thumb_chart_sharing_image).Click += delegate
            {
                var utils = new Utils();
                // Below API level 23 the image is saved at once. From 23 on it is saved only when
                // the permission call returns true.
                if (Build.VERSION.SdkInt < BuildVersionCodes.M)
                {
                    utils.CreateSaveBitmapAsync(Activity, view, "RennerenSummary");
                }
                else
                {
                    if (utils.CreateSaveBitmapPermissionAsync(Activity))
                    {
                        utils.CreateSaveBitmapAsync(Activity, view, "RennerenSummary");
                    }
                }
            };
            return view;
        }

        public async void LoadEcoALerts()
        {
            ProgressDialog progressDialog = new ProgressDialog(Activity, Android.App.AlertDialog.ThemeTraditional);
            progressDialog.SetMessage("Please wait...");
            progressDialog.SetCancelable(false);
            progressDialog.SetCanceledOnTouchOutside(false);
            progressDialog.Show();
            try
            {
                // int.Parse needs portfolioId to be a numeric string, and the cast needs the host
                // to be a HomeActivity. An exception from either, or from the fetch, goes to the
                // catch before any control has changed.
                rennerenSummary = await widgetViewModel.GetRennerenSummary(int.Parse(portfolioId), siteRefNo, ((HomeActivity)Activity).loginId);
                if (rennerenSummary != null)
                {
                    // Only this path makes the count layouts visible, so without a summary they
                    // keep the visibility set in the layout.
                    view.FindViewById<TextView>(Resource.Id.renneren_summary_total_alert_count).Text = rennerenSummary.TotalAcknowledgeAlerts.ToString();
                    view.FindViewById<TextView>(Resource.Id.renneren_summary_total_nonalert_count).Text = rennerenSummary.TotalNonAcknowledgeAlerts.ToString();
                    view.FindViewById<LinearLayout>(Resource.Id.renneren_summary_total_alert_layout).Visibility = ViewStates.Visible;
                    view.FindViewById<LinearLayout>(Resource.Id.renneren_summary_nonalert_count_layout).Visibility = ViewStates.Visible;
                    GenerateGraph();
                }
                else
                {
                    view.FindViewById<LinearLayout>(Resource.Id.renneren_summary_chart_layout).Visibility = ViewStates.Invisible;
                    view.FindViewById<TextView>(Resource.Id.renneren_summary_chart_title).Visibility = ViewStates.Invisible;
                    view.FindViewById<TextView>(Resource.Id.renneren_summary_nodata_text).Visibility = ViewStates.Visible;
                }
            }
            catch
            {

            }

            // Activity is null when the fragment was detached during the await. In that case the
            // dialog is closed and WidgetCount is not changed.
            if (Activity == null)
            {
                progressDialog.Dismiss();
                return;
            }
            // Each finished load raises WidgetCount by one, but never above WidgetNo. For example,
            // with WidgetNo 4 and WidgetCount 4, nothing changes.
            if ((Activity.Application as MyApplication).WidgetCount < (Activity.Application as MyApplication).WidgetNo)
            {
                (Activity.Application as MyApplication).WidgetCount++;
            }
            // The dialog is not cancelable, so it closes only here or above when the panel was
            // removed. It runs after the try/catch, so it still closes when the fetch throws.
            progressDialog.Dismiss();
        }

        private void GenerateGraph()
        {
            view.FindViewById<TextView>(Resource.Id.renneren_summary_chart_title).Text = string.Format("Eco Alerts: {0}", rennerenSummary.TotalAlerts);
            // Clearing the holder first stops a repeated call from adding a second chart beside
            // the old one.
            view.FindViewById<LinearLayout>(Resource.Id.renneren_summary_chart_holder_layout).RemoveAllViews();
            // InitData has to run before the data is assigned, because it rebuilds
            // RennerenSummaryResults from the current summary.
            InitData(rennerenSummary);
            var pieSeries = new MarsSummaryFragment.DashboardConverter();
            var newChart = new RadPieChartView(Activity);
            pieSeries.ValueBinding = new MarsSummaryFragment.MonthResultDataBinding("Result");
            pieSeries.Data = RennerenSummaryResults;
            var reviewedStyle = new SliceStyle();
            reviewedStyle.FillColor = Color.Rgb(0, 168, 225);

            var openStyle = new SliceStyle();
            openStyle.FillColor = Color.Rgb(255, 182, 15);

            // The styles are listed in the same order as the two entries InitData adds: reviewed
            // first, then open.
            var styles = new List<SliceStyle>() { reviewedStyle, openStyle };
            pieSeries.SliceStyles = styles;
            // Starts at 180 degrees and sweeps 180, so the slices draw as a half-pie.
            pieSeries.AngleRange = new Com.Telerik.Widget.Chart.Engine.ChartAreas.AngleRange(180, 180);
            var tooltipBehavior = new ChartTooltipBehavior(Activity);
            tooltipBehavior.SetContentAdapter(new ContentAdapterMARSSummary(Activity,0));
            tooltipBehavior.ApplyDefaultStyles = false;
            newChart.Behaviors.Add(tooltipBehavior);

            newChart.Series.Add(pieSeries);
            view.FindViewById<LinearLayout>(Resource.Id.renneren_summary_chart_holder_layout).AddView(newChart);

            // With zero alerts the chart area is hidden and the percentage labels keep their
            // layout text, while the title still shows a count of 0.
            if (rennerenSummary.TotalAlerts > 0)
            {
                view.FindViewById<TextView>(Resource.Id.renneren_summary_acknowledge_alert).Text = string.Format("Reviewed Alerts\n({0}%)", rennerenSummary.AcknowledgeAlertsPercentage);
                view.FindViewById<TextView>(Resource.Id.renneren_summary_non_acknowledge_alert).Text = string.Format("Open Alerts\n({0}%)", rennerenSummary.NonAcknowledgeAlertsPercentage);
            }
            else
            {
                view.FindViewById<LinearLayout>(Resource.Id.renneren_summary_chart_layout).Visibility = ViewStates.Invisible;
            }
        }

        /// <summary>
        /// Builds a new Java ArrayList on each call with two MonthResult entries, the reviewed
        /// count followed by the open count, and replaces the previous list.
        /// </summary>
        private void InitData(RennerenSummaryModel summary)
        {
            RennerenSummaryResults = new Java.Util.ArrayList();
            RennerenSummaryResults.Add(new MarsSummaryFragment.MonthResult("Reviewed Alerts", summary.TotalAcknowledgeAlerts));
            RennerenSummaryResults.Add(new MarsSummaryFragment.MonthResult("Open Alerts", summary.TotalNonAcknowledgeAlerts));
        }
    }
}
