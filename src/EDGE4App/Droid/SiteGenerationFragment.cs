/*
 * Shows a site-generation widget: a title, a four-row summary table and a spline area chart, with
 * a save-as-image icon. OnCreateView inflates the layout, disables the icon and starts
 * LoadSiteGenerationWidget. That method fetches the display model, builds the table rows and calls
 * BindChart, or shows a no-data label instead. It then updates the application's widget counter
 * and scrolls the parent container to the top. BindChart converts each series to a Java ArrayList
 * of SiteGenerationResult items, which the two DataPointBinding subclasses read back as category
 * and value. The string properties must be set before the view is created, and portfolioId and
 * widgetSetupId must be numeric text.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.OS;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

using TorreRa.Models;
using TorreRa.SiteGeneration;

using Com.Telerik.Widget.Chart.Visualization.CartesianChart;
using Com.Telerik.Widget.Chart.Engine.Databinding;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical;
using Android.Support.V4.App;
using EDGE4App.Droid.Helpers;

namespace EDGE4App.Droid
{
    public class SiteGenerationFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Root view; all table and chart sizes are fractions of its measured Width and Height,
        /// which are 0 if it has not been laid out when they are read.
        /// </summary>
        private View rootView;
        SiteGenerationBL objSiteGenerationBL;

        /// <summary>
        /// Kept as text and converted with int.Parse at fetch time.
        /// </summary>
        public string portfolioId { get; set; }
        public string siteRefNo { get; set; }
        public string dateOfInterest { get; set; }
        public string widgetSetupId { get; set; }
        /// <summary>
        /// Fallback title; an empty string shows "SITE GENERATION", and any other value is shown in
        /// upper case.
        /// </summary>
        public string DefaultName { get; set; }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            rootView = (ViewGroup)inflater.Inflate(Resource.Layout.SiteGeneration, container, false);

            ImageView imgTopRightIcon = rootView.FindViewById(Resource.Id.imgTopRightIcon) as ImageView;
            // The icon stays disabled until BindChart has added a chart, so the no-data and
            // failure paths leave saving unavailable.
            imgTopRightIcon.Enabled = false;
            imgTopRightIcon.Click += ImgTopRightIcon_Click;

            this.LoadSiteGenerationWidget();

            return rootView;
        }

        /// <summary>
        /// Same rule as the list widget: below API 23 it saves directly, otherwise only after
        /// CreateSaveBitmapPermissionAsync returns true.
        /// </summary>
        private void ImgTopRightIcon_Click(object sender, EventArgs e)
        {
            Utils obj = new Utils();
            if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.M)
            {
                obj.CreateSaveBitmapAsync(this.Activity, rootView, "SiteGeneration");
            }
            else
            {
                if (obj.CreateSaveBitmapPermissionAsync(this.Activity) == true)
                {
                    obj.CreateSaveBitmapAsync(this.Activity, rootView, "SiteGeneration");
                }
            }
        }

        /// <summary>
        /// Any exception from the fetch, from parsing portfolioId or widgetSetupId with int.Parse,
        /// or from building the table or chart falls to the catch and shows the no-data label. The
        /// dialog is dismissed on every path, and the widget is counted unless the fragment was removed.
        /// </summary>
        private async void LoadSiteGenerationWidget()
        {
            ProgressDialog progressDialog = new ProgressDialog(this.Activity, Android.App.AlertDialog.ThemeTraditional);
            progressDialog.SetMessage("Please wait...");
            progressDialog.SetCancelable(false);
            progressDialog.SetCanceledOnTouchOutside(false);
            progressDialog.Show();

            try
            {
                this.objSiteGenerationBL = new SiteGenerationBL();
                SiteGenerationWidgetDisplayModel siteGenerationData = await objSiteGenerationBL.ConvertToSiteGenerationDisplayModel(this.siteRefNo, this.dateOfInterest, int.Parse(this.portfolioId), int.Parse(this.widgetSetupId), ((HomeActivity)this.Activity).loginId);

                // Sizes are read after the await. For a 600×1000 root: padding 400, and columns
                // 198, 198 and 204, which add up to the full 600.
                int noDataPadding = Convert.ToInt32(this.rootView.Height * 0.40);
                int column1Width = Convert.ToInt32(this.rootView.Width * 0.33);
                int column2Width = Convert.ToInt32(this.rootView.Width * 0.33);
                int column3Width = Convert.ToInt32(this.rootView.Width * 0.34);

                (rootView.FindViewById(Resource.Id.lblSiteTitle) as TextView).Text = DefaultName == "" ? "SITE GENERATION" : DefaultName.ToUpper();

                // The fallback title set just above is replaced by the model's WidgetTitle only on
                // the data path.
                if (siteGenerationData.IsDataAvailable == true)
                {
                    (rootView.FindViewById(Resource.Id.lblNoCommunityDataFound) as TextView).Visibility = ViewStates.Gone;

                    ImageView imgTopRightIcon = (rootView.FindViewById(Resource.Id.imgTopRightIcon) as ImageView);

                    // ImageSourceTypeID "1" and "2" pick two specific icon images; any other
                    // value, including null, picks the third.
                    if (siteGenerationData.topGridData.ImageSourceTypeID == "1")
                        imgTopRightIcon.SetImageResource(Resource.Drawable.BTooltip);
                    else if (siteGenerationData.topGridData.ImageSourceTypeID == "2")
                        imgTopRightIcon.SetImageResource(Resource.Drawable.help_tooltip);
                    else
                        imgTopRightIcon.SetImageResource(Resource.Drawable.hover_help);

                    (rootView.FindViewById(Resource.Id.lblSiteTitle) as TextView).Text = siteGenerationData.topGridData.WidgetTitle;

                    // Clearing first keeps a reload from duplicating rows; the rows are then
                    // inserted at explicit indexes 0 to 3.
                    TableLayout table = (rootView.FindViewById(Resource.Id.tblgridView) as TableLayout);
                    table.RemoveAllViews();
                    // A span of 3 lets the date line stretch across all three columns below it.
                    TableRow.LayoutParams newLLPar = new TableRow.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    newLLPar.Span = 3;

                    TableRow rowDate = new TableRow(this.Activity);

                    TextView tbYesDateValueData = new TextView(this.Activity);
                    tbYesDateValueData.Text = "Yesterday's Generation -" + siteGenerationData.topGridData.PreviousDayDate;
                    tbYesDateValueData.SetTextColor(Color.ParseColor("#58585A"));
                    tbYesDateValueData.Gravity = GravityFlags.Left;
                    tbYesDateValueData.SetTextSize(ComplexUnitType.Sp, 12.0f);
                    tbYesDateValueData.LayoutParameters = newLLPar;
                    tbYesDateValueData.SetPadding(5, 7, 0, 0);

                    // The date line's width is forced to the full root width, unlike the column
                    // cells.
                    tbYesDateValueData.SetWidth(Convert.ToInt32(this.rootView.Width));

                    rowDate.AddView(tbYesDateValueData);
                    table.AddView(rowDate, 0);


                    // Header row; its three cells take the same widths as the value row below, so
                    // the columns line up.
                    TableRow r1 = new TableRow(this.Activity);

                    TextView tbMxDLValue = new TextView(this.Activity);
                    tbMxDLValue.Text = "Max Load";
                    tbMxDLValue.SetTextColor(Color.ParseColor("#58585A"));
                    tbMxDLValue.Gravity = GravityFlags.Left;
                    tbMxDLValue.SetTextSize(ComplexUnitType.Sp, 12.0f);
                    tbMxDLValue.SetPadding(5, 5, 5, 0);
                    tbMxDLValue.SetWidth(column1Width);

                    r1.AddView(tbMxDLValue);

                    TextView tbTotalValue = new TextView(this.Activity);
                    tbTotalValue.Text = "Total";
                    tbTotalValue.SetTextColor(Color.ParseColor("#58585A"));
                    tbTotalValue.Gravity = GravityFlags.Left;
                    tbTotalValue.SetTextSize(ComplexUnitType.Sp, 12.0f);
                    tbTotalValue.SetPadding(5, 5, 5, 0);
                    tbTotalValue.SetWidth(column2Width);

                    TextView tbAvgValue = new TextView(this.Activity);
                    tbAvgValue.Text = "30 day Avg.";
                    tbAvgValue.SetTextColor(Color.ParseColor("#58585A"));
                    tbAvgValue.Gravity = GravityFlags.Left;
                    tbAvgValue.SetTextSize(ComplexUnitType.Sp, 12.0f);
                    tbAvgValue.SetPadding(5, 5, 5, 0);
                    tbAvgValue.SetWidth(column3Width);

                    r1.AddView(tbTotalValue);
                    r1.AddView(tbAvgValue);

                    table.AddView(r1, 1);

                    TableRow r2 = new TableRow(this.Activity);

                    TextView tbMaxDLValue = new TextView(this.Activity);
                    // Max Load falls back to "--" when null or empty; total and average are shown
                    // exactly as received.
                    tbMaxDLValue.Text = !string.IsNullOrEmpty(siteGenerationData.topGridData.MaxLoad) ? siteGenerationData.topGridData.MaxLoad : "--";
                    tbMaxDLValue.SetTextColor(Color.ParseColor("#58585A"));
                    tbMaxDLValue.Gravity = GravityFlags.Left;
                    tbMaxDLValue.SetTextSize(ComplexUnitType.Sp, 12.0f);
                    tbMaxDLValue.SetPadding(5, 5, 5, 0);
                    tbMaxDLValue.SetWidth(column1Width);

                    r2.AddView(tbMaxDLValue);

                    TextView tbTotValue = new TextView(this.Activity);
                    tbTotValue.Text = siteGenerationData.topGridData.TotalProduction;
                    tbTotValue.SetTextColor(Color.ParseColor("#58585A"));
                    tbTotValue.Gravity = GravityFlags.Left;
                    tbTotValue.SetTextSize(ComplexUnitType.Sp, 12.0f);
                    tbTotValue.SetPadding(5, 5, 5, 0);

                    TextView tbAverageVal = new TextView(this.Activity);
                    tbAverageVal.Text = siteGenerationData.topGridData.Last30DaysAverage;
                    tbAverageVal.SetTextColor(Color.ParseColor("#58585A"));
                    tbAverageVal.Gravity = GravityFlags.Left;
                    tbAverageVal.SetTextSize(ComplexUnitType.Sp, 12.0f);
                    tbAverageVal.SetPadding(5, 5, 5, 0);

                    tbTotValue.SetWidth(column2Width);
                    tbAverageVal.SetWidth(column3Width);

                    r2.AddView(tbTotValue);
                    r2.AddView(tbAverageVal);
                    table.AddView(r2, 2);

                    TableRow r3 = new TableRow(this.Activity);

                    TextView tbDate = new TextView(this.Activity);
                    // Separate span-3 params for the bottom row, which holds the date range
                    // followed by the unit name in parentheses.
                    TableRow.LayoutParams newLLPar1 = new TableRow.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    newLLPar1.Span = 3;
                    tbDate.LayoutParameters = newLLPar1;
                    tbDate.Text = siteGenerationData.topGridData.DateRange + " (" + siteGenerationData.topGridData.UnitName + ")";
                    tbDate.SetTextColor(Color.ParseColor("#58585A"));
                    tbDate.Gravity = GravityFlags.Left;
                    tbDate.SetTextSize(ComplexUnitType.Sp, 12.0f);
                    tbDate.SetPadding(5, 5, 5, 0);

                    r3.AddView(tbDate);
                    table.AddView(r3, 3);
                    // The chart is added only on the data path, which is also the only place the
                    // save icon is re-enabled.
                    this.BindChart(siteGenerationData.areaChartData);
                }
                else
                {
                    // The empty result centres the label and pads it by 40% of the root height;
                    // the catch path uses a fixed 100 px instead.
                    TextView lblNoCommunityDataFound = (rootView.FindViewById(Resource.Id.lblNoCommunityDataFound) as TextView);
                    lblNoCommunityDataFound.Visibility = ViewStates.Visible;
                    lblNoCommunityDataFound.Gravity = GravityFlags.Center;

                    (rootView.FindViewById(Resource.Id.llothers) as LinearLayout).SetVerticalGravity(GravityFlags.Center);
                    lblNoCommunityDataFound.SetPadding(0, noDataPadding, 0, 0);
                }
            }
            catch
            {
                TextView lblNoCommunityDataFound = (rootView.FindViewById(Resource.Id.lblNoCommunityDataFound) as TextView);
                lblNoCommunityDataFound.Visibility = ViewStates.Visible;

                (rootView.FindViewById(Resource.Id.llothers) as LinearLayout).SetVerticalGravity(GravityFlags.Center);
                lblNoCommunityDataFound.SetPadding(0, 100, 0, 0);
            }

            // A detached fragment has no Activity, so only the dialog is closed and the counter
            // and scroll steps are skipped.
            if (this.Activity == null)
            {
                progressDialog.Dismiss();
                return;
            }
            MyApplication app = this.Activity.Application as MyApplication;

            // The increment is capped at WidgetNo, matching the list widget.
            if (app.WidgetCount < app.WidgetNo)
            {
                ++app.WidgetCount;
            }
            progressDialog.Dismiss();

            // Scrolls the parent widget fragment's scroll view back to the top once this widget
            // has finished.
            var fragment = FragmentManager.FindFragmentById(Resource.Id.widget_container);
            if (fragment != null)
            {
                ((WidgetLayoutFragment)fragment).mainScrollView.FullScroll(FocusSearchDirection.Up);
            }
        }

        /// <summary>
        /// Builds a new chart on every call and appends it to llChart. The horizontal axis is
        /// hidden, the vertical axis formats labels through Utils.LabelValueConverter, and each
        /// series is added only if it has at least one point.
        /// </summary>
        private void BindChart(SiteGenerationAreaChartModel areaData)
        {
            RadCartesianChartView chart = new RadCartesianChartView(this.Activity);

            LinearAxis verticalAxis = new LinearAxis();
            CategoricalAxis horizontalAxis = new CategoricalAxis();
            horizontalAxis.ShowLabels = false;
            horizontalAxis.Visible = false;

            if (areaData.series1.Count > 0)
            {
                var series1 = new SplineAreaSeries();
                series1.CategoryBinding = new CategoryBinding();
                series1.ValueBinding = new ValueBinding();
                series1.Data = GetChartData(areaData.series1, "Device");
                series1.CanApplyPalette = false;
                // Fixed translucent ARGB colours keep the two series in set colours, because
                // palette colouring is turned off.
                series1.StrokeColor = (int)Color.ParseColor("#8015A2DB");
                series1.FillColor = (int)Color.ParseColor("#8015A2DB");
                chart.Series.Add(series1);
            }

            if (areaData.series2.Count > 0)
            {
                var series2 = new SplineAreaSeries();
                series2.CategoryBinding = new CategoryBinding();
                series2.ValueBinding = new ValueBinding();
                series2.Data = GetChartData(areaData.series2, "Device");
                series2.CanApplyPalette = false;
                series2.StrokeColor = (int)Color.ParseColor("#80F6BD26");
                series2.FillColor = (int)Color.ParseColor("#80F6BD26");
                chart.Series.Add(series2);
            }

            verticalAxis.LabelValueToStringConverter = new Utils.LabelValueConverter();

            chart.VerticalAxis = verticalAxis;
            chart.HorizontalAxis = horizontalAxis;

            // The chart is 90% of the root width and 60% of its height; for a 600×1000 root that
            // is 540×600.
            int chartHeight = Convert.ToInt32(this.rootView.Height * 0.60);
            ViewGroup.LayoutParams layoutParams = new ViewGroup.LayoutParams(Convert.ToInt32(this.rootView.Width * 0.9), chartHeight);
            rootView.FindViewById<LinearLayout>(Resource.Id.llChart).AddView(chart, layoutParams);
            (rootView.FindViewById(Resource.Id.imgTopRightIcon) as ImageView).Enabled = true;
        }


        /// <summary>
        /// Maps each GenerationData to one SiteGenerationResult in input order. An empty param
        /// gives zero values with the raw TimeValue; any other param, as in both BindChart calls,
        /// uses Convert.ToString(TimeValue) and Increament.
        /// </summary>
        private Java.Util.ArrayList GetChartData(IList<GenerationData> data, string param)
        {
            Java.Util.ArrayList series = new Java.Util.ArrayList();
            for (int i = 0; i < data.Count; i++)
            {
                SiteGenerationResult result;
                if (param == "")
                    result = new SiteGenerationResult(data[i].TimeValue, 0.0);
                else
                    result = new SiteGenerationResult(Convert.ToString(data[i].TimeValue), data[i].Increament);
                series.Add(result);
            }

            return series;
        }

        /// <summary>
        /// The chart calls GetValue once per data item; the cast expects every item to be a
        /// SiteGenerationResult, so an item of another type throws here.
        /// </summary>
        public class CategoryBinding : DataPointBinding
        {
            public override Java.Lang.Object GetValue(Java.Lang.Object p0)
            {
                return ((SiteGenerationResult)p0).TimeInterval;
            }
        }

        /// <summary>
        /// Returns the double Value, converted to a Java object, as the point's height on the
        /// vertical axis.
        /// </summary>
        public class ValueBinding : DataPointBinding
        {
            public override Java.Lang.Object GetValue(Java.Lang.Object p0)
            {
                return ((SiteGenerationResult)p0).Value;
            }
        }

        /// <summary>
        /// Derives from Java.Lang.Object so it can be stored in the Java ArrayList given to the
        /// chart and handed back to the bindings.
        /// </summary>
        public class SiteGenerationResult : Java.Lang.Object
        {
            public string TimeInterval { get; set; }
            public double Value { get; set; }

            public SiteGenerationResult(string TimeInterval, double Value)
            {
                this.TimeInterval = TimeInterval;
                this.Value = Value;
            }
        }
    }
}
