/*
 * Supplies tooltips for a Telerik bar chart of portfolio performance. GetView turns the touched
 * categorical point into a MonthResult, and CreateView inflates the shared ToolTipLayout with the
 * site name as the title and the result value beneath it. The isHideName flag set at construction
 * hides the title for every tooltip this adapter makes.
 */
using Android.Widget;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical;
using Android.App;
using Android.Runtime;
using Com.Telerik.Widget.Chart.Engine.DataPoints;
using Com.Telerik.Widget.Chart.Visualization.Behaviors;
using Android.Views;

namespace EDGE4App.Droid.Helpers
{
    public class PortfolioPerformanceToolTip : ChartTooltipContentAdapter
    {

        private Activity activity;
        private bool IsHideName;
        public PortfolioPerformanceToolTip(Activity p0, bool isHideName = false) : base(p0)
        {
            this.activity = p0;
            this.IsHideName = isHideName;
        }

        public override View GetView(params Java.Lang.Object[] p0)
        {
            // The first argument is the touched point. Its DataItem must be a MonthResult, or the
            // cast below throws InvalidCastException.
            CategoricalDataPoint dataPoint = p0[0].JavaCast<CategoricalDataPoint>();
            if (dataPoint != null)
            {
                // if the data point is hit, the series data is passed to the adapter
                BarSeries series = dataPoint.Parent.Presenter as BarSeries;
                return CreateView((PortfolioGraphFragment.MonthResult)dataPoint.DataItem, series);
            }
            // When the cast yields null, the library's default tooltip content is used.
            return base.GetView(p0);
        }

        View CreateView(PortfolioGraphFragment.MonthResult point, BarSeries series)
        {
            View view = activity.LayoutInflater.Inflate(Resource.Layout.ToolTipLayout, null);
            // Gone removes the title from the layout entirely, so the value sits alone.
            if (IsHideName)
                view.FindViewById<TextView>(Resource.Id.tooltipTitleTextView).Visibility = ViewStates.Gone;
            else
            {
                view.FindViewById<TextView>(Resource.Id.tooltipTitleTextView).Visibility = ViewStates.Visible;
                view.FindViewById<TextView>(Resource.Id.tooltipTitleTextView).Text = point.SiteName;
            }
            // Result is shown with its default ToString formatting, with no rounding or unit.
            view.FindViewById<TextView>(Resource.Id.pieceSoldTextView).Text = point.Result.ToString();

            return view;
        }


    }

}
