/*
 * Builds the tooltip for bar-series chart points. It shows only the Result of the point's bound
 * MonthResult and hides the date line of the compact tooltip layout. Points that are not
 * categorical data points get the base adapter's view.
 */
#region

using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Com.Telerik.Widget.Chart.Engine.DataPoints;
using Com.Telerik.Widget.Chart.Engine.ElementTree;
using Com.Telerik.Widget.Chart.Visualization.Behaviors;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical;

#endregion

namespace EDGE4App.Droid.Helpers
{
    public class ContentAdapterBar : ChartTooltipContentAdapter
    {
        private Activity activity;
        public ContentAdapterBar(Activity p0) : base(p0)
        {
            this.activity = p0;
        }
        public override Android.Views.View GetView(Java.Lang.Object[] p0)
        {
            var point = p0[0].JavaCast<CategoricalDataPoint>();
            if (point != null)
            {
                var series = ((ChartNode)(point).Parent).Presenter as BarSeries;
                // The bar series must be bound to SiteGraphFragment.MonthResult items, otherwise
                // this cast throws InvalidCastException.
                return CreateView((SiteGraphFragment.MonthResult)((DataPoint)point).DataItem, series);
            }
            return base.GetView(p0);
        }

        private Android.Views.View CreateView(SiteGraphFragment.MonthResult point, BarSeries series)
        {
            var inflator = activity.LayoutInflater;
            var view = inflator.Inflate(Resource.Layout.chart_tooltip_spaceless, null);

            (view.FindViewById(Resource.Id.txtTooltipDate) as TextView).Visibility = ViewStates.Gone;
            // The date line is set to Gone rather than Invisible, so it takes no space and the
            // tooltip holds only the value.
            var value = view.FindViewById(Resource.Id.txtTooltipValue) as TextView;
            value.Text = point.Result.ToString();
            return view;
        }
    }
}
