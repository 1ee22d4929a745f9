/*
 * Builds the tooltip for pie-series chart points from their bound MarsSummaryFragment.MonthResult.
 * It shows the CommentBy text as the heading and the Result as the value. Points that are not pie
 * data points get the base adapter's view.
 */
#region

using Android.App;
using Android.Runtime;
using Android.Widget;
using Com.Telerik.Widget.Chart.Engine.DataPoints;
using Com.Telerik.Widget.Chart.Engine.ElementTree;
using Com.Telerik.Widget.Chart.Visualization.Behaviors;
using Com.Telerik.Widget.Chart.Visualization.PieChart;

#endregion

namespace EDGE4App.Droid.Helpers
{
    public class ContentAdapterMARSSummary : ChartTooltipContentAdapter
    {
        private Activity activity;
        private double Total;
        public ContentAdapterMARSSummary(Activity p0, double total)
            :base(p0)
        {
            this.activity = p0;
            this.Total = total;
        }
        public override Android.Views.View GetView(Java.Lang.Object[] p0)
        {
            var point = p0[0].JavaCast<PieDataPoint>();
            if (point != null)
            {
                var series = ((ChartNode)(point).Parent).Presenter as PieSeries;
                // The pie series must be bound to MarsSummaryFragment.MonthResult items; a data
                // item of any other type makes this cast throw InvalidCastException.
                return CreateView((MarsSummaryFragment.MonthResult)((DataPoint)point).DataItem, series);
            }
            return base.GetView(p0);
        }

        private Android.Views.View CreateView(MarsSummaryFragment.MonthResult point, PieSeries series)
        {
            var inflator = activity.LayoutInflater;
            var view = inflator.Inflate(Resource.Layout.chart_tooltip, null);

            var section = view.FindViewById(Resource.Id.txtTooltipDate) as TextView;
            var value = view.FindViewById(Resource.Id.txtTooltipValue) as TextView;

            section.Text = point.CommentBy;
            // Result is shown through its default ToString, so its format follows the value's type
            // and the current culture.
            value.Text = point.Result.ToString();
            return view;
        }
    }
}
