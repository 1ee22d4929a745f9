/*
 * Builds the tooltip view for area-series chart points. A categorical data point's bound
 * EcoTrackResult fills the compact tooltip layout; any other point gets the base adapter's view.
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
    public class ContentAdapterArea : ChartTooltipContentAdapter
    {
        private Activity activity;

        public ContentAdapterArea(Activity p0)
            : base(p0)
        {
            this.activity = p0;
        }
        public override Android.Views.View GetView(Java.Lang.Object[] p0)
        {
            var point = p0[0].JavaCast<CategoricalDataPoint>();
            if (point != null)
            {
                var series = ((ChartNode)(point).Parent).Presenter as AreaSeries;
                // The series must be bound to EcoTrackFragment.EcoTrackResult items; a data item
                // of any other type makes this cast throw InvalidCastException.
                return CreateView((EcoTrackFragment.EcoTrackResult)((DataPoint)point).DataItem, series);
            }
            return base.GetView(p0);
        }

        private Android.Views.View CreateView(EcoTrackFragment.EcoTrackResult point, AreaSeries series)
        {
            var inflator = activity.LayoutInflater;
            var view = inflator.Inflate(Resource.Layout.chart_tooltip_spaceless, null);

            // The field with the date id receives the point's Value, and the field with the value
            // id receives its TimeInterval. Both are shown through their default string forms.
            var value = view.FindViewById(Resource.Id.txtTooltipDate) as TextView;
            var name = view.FindViewById(Resource.Id.txtTooltipValue) as TextView;
            value.Text = point.Value.ToString();
            name.Text = point.TimeInterval.ToString();
            return view;
        }
    }
}
