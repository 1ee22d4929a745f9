/*
 * Builds the tooltip view for a doughnut chart. When the touched point is a pie data point, its
 * bound PieChartResult is shown as the section name, its value, and its percentage of the total
 * passed in at construction. Any other point falls back to the base adapter's view.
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
    public class ContentAdapter : ChartTooltipContentAdapter
    {
        private Activity activity;
        private double Total;
        public ContentAdapter(Activity p0, double total)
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
                var series = ((ChartNode)(point).Parent).Presenter as DoughnutSeries;
                // The series must be bound to PieChartFragment.PieChartResult items; a data item
                // of any other type makes this cast throw InvalidCastException.
                return CreateView((PieChartFragment.PieChartResult)((DataPoint)point).DataItem, series);
            }
            return base.GetView(p0);
        }

        private Android.Views.View CreateView(PieChartFragment.PieChartResult point, DoughnutSeries series)
        {
            var inflator = activity.LayoutInflater;
            var view = inflator.Inflate(Resource.Layout.chart_tooltip, null);

            var section = view.FindViewById(Resource.Id.txtTooltipDate) as TextView;
            var value = view.FindViewById(Resource.Id.txtTooltipValue) as TextView;
            // This is the share of the constructor's total, rounded to two decimals. For example,
            // SectionValue 25 and Total 200 give 25 / 200 * 100 = 12.5, shown as "25(12.5%)". A
            // Total of 0 makes the double division give Infinity, or NaN when the value is also 0.
            var result = System.Math.Round(point.SectionValue / Total * 100d, 2);
            section.Text = point.SectionName;
            value.Text = string.Format("{0}({1}%)", point.SectionValue, result);
            return view;
        }
    }
}
