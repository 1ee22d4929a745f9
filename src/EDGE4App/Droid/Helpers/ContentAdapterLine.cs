/*
 * Builds the tooltip for line-series chart points from their bound SiteGraphFragment.MonthResult.
 * It shows a month-and-year caption and the Result as a Celsius reading. Points that are not
 * categorical data points fall back to the base adapter's view.
 */
#region

using Android.App;
using Android.Runtime;
using Android.Widget;
using Com.Telerik.Widget.Chart.Engine.DataPoints;
using Com.Telerik.Widget.Chart.Engine.ElementTree;
using Com.Telerik.Widget.Chart.Visualization.Behaviors;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical;

#endregion

namespace EDGE4App.Droid.Helpers
{
    public class ContentAdapterLine : ChartTooltipContentAdapter
    {
        private Activity activity;
        public ContentAdapterLine(Activity p0) : base(p0)
        {
            this.activity = p0;
        }
        public override Android.Views.View GetView(Java.Lang.Object[] p0)
        {
            var point = p0[0].JavaCast<CategoricalDataPoint>();
            if (point != null)
            {
                var series = ((ChartNode)(point).Parent).Presenter as LineSeries;
                return CreateView((SiteGraphFragment.MonthResult)((DataPoint)point).DataItem, series);
            }
            return base.GetView(p0);
        }

        private Android.Views.View CreateView(SiteGraphFragment.MonthResult point, LineSeries series)
        {
            var inflator = activity.LayoutInflater;
            var view = inflator.Inflate(Resource.Layout.chart_tooltip_spaceless, null);

            var value = view.FindViewById(Resource.Id.txtTooltipValue) as TextView;
            var name = view.FindViewById(Resource.Id.txtTooltipDate) as TextView;
            // The month and year are joined by one space, and a missing Year is printed as 0 in
            // its place.
            name.Text = string.Format("{0} {1}", point.Month, 
                point.Year.HasValue ? point.Year : 0);
            // Adds the unit to the result's default string, so a Result of 21.5 shows as "21.5
            // °C". The decimal separator follows the current culture.
            value.Text = string.Format("{0} °C", point.Result.ToString());
            return view;
        }
    }
}
