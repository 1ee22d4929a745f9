// Stand-in for Telerik UI for Xamarin.Android chart views, axes and legend (Com.Telerik.Widget.*): they hold their
// settings, list their series and points in the screen description, and tapping a point runs the behaviours.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Java.Lang;
using Android.Content;
using Android.Widget;
using Com.Telerik.Android.Common;
using Com.Telerik.Widget.Chart.Engine.Axes.Common;
using Com.Telerik.Widget.Chart.Engine.DataPoints;
using Com.Telerik.Widget.Chart.Visualization.Behaviors;
using Com.Telerik.Widget.Palettes;

namespace Com.Telerik.Widget.Chart.Visualization.Common
{
    /// <summary>
    /// Base of both chart views. A displayed tooltip is added as this view's child until it is closed.
    /// </summary>
    public abstract class RadChartViewBase : FrameLayout
    {
        protected RadChartViewBase(Context context) : base(context) { }

        public IList<ChartSeries> Series { get; } = new List<ChartSeries>();
        public IList<ChartBehavior> Behaviors { get; } = new List<ChartBehavior>();
        public ChartPalette Palette { get; set; } = new ChartPalette();

        /// <summary>Starts the series animation; nothing is drawn, so nothing happens.</summary>
        public void Animate() { }

        /// <summary>The points of all series, in series order (the order TapItem counts in).</summary>
        internal IEnumerable<DataPoint> AllPoints => Series.SelectMany(s => s.Points);

        /// <summary>Each series as "Type \"legend\": category=value, ..." joined by " | ".</summary>
        public override string DescribeState()
        {
            var text = new StringBuilder();
            foreach (var series in Series)
            {
                if (text.Length > 0)
                    text.Append(" | ");
                text.Append(series.Describe()).Append(':');
                var points = series.Points;
                for (int i = 0; i < points.Count; i++)
                    text.Append(i == 0 ? " " : ", ").Append(points[i].Label).Append('=').Append(DataPoint.Format(points[i].Value));
            }
            return text.ToString();
        }

        /// <summary>Taps data point n (counted across series): the view's click, then each behaviour in order.</summary>
        public override bool TapItem(int index)
        {
            var point = AllPoints.ElementAtOrDefault(index);
            if (point == null)
                return false;
            PerformClick();
            foreach (var behavior in Behaviors.ToList())
                behavior.OnTap(this, point);
            return true;
        }
    }
}

namespace Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes
{
    /// <summary>Display settings of an axis; they are only held (no measuring or drawing).</summary>
    public abstract class CartesianAxis : Object
    {
        public bool Visible { get; set; } = true;
        public bool ShowLabels { get; set; } = true;
        public bool ShowLine { get; set; } = true;
        public float TickThickness { get; set; } = 1;
        public int TickColor { get; set; }
        public float LabelSize { get; set; }
        public int LabelInterval { get; set; } = 1;
        public AxisLabelFitMode LabelFitMode { get; set; }
        public AxisHorizontalLocation HorizontalLocation { get; set; }
        public AxisLastLabelVisibility LastLabelVisibility { get; set; }
        public IFunction LabelValueToStringConverter { get; set; }
        public int VerticalWidth { get; set; }
    }

    public class LinearAxis : CartesianAxis
    {
        public double Minimum { get; set; }
        public double Maximum { get; set; }
    }

    public class CategoricalAxis : CartesianAxis
    {
        public double GapLength { get; set; } = 0.3;
        public AxisPlotMode PlotMode { get; set; }
    }
}

namespace Com.Telerik.Widget.Chart.Visualization.CartesianChart
{
    using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes;
    using Com.Telerik.Widget.Chart.Visualization.Common;

    public class RadCartesianChartView : RadChartViewBase
    {
        public RadCartesianChartView(Context context) : base(context) { }

        public CartesianAxis VerticalAxis { get; set; }
        public CartesianAxis HorizontalAxis { get; set; }
    }
}

namespace Com.Telerik.Widget.Chart.Visualization.PieChart
{
    using Com.Telerik.Widget.Chart.Visualization.Common;

    public class RadPieChartView : RadChartViewBase
    {
        public RadPieChartView(Context context) : base(context) { }
    }
}

namespace Com.Telerik.Widget.Primitives.Legend
{
    using Com.Telerik.Widget.Chart.Visualization.Common;

    /// <summary>Legend of a chart view; it only holds its provider.</summary>
    public class RadLegendView : global::Android.Views.View
    {
        public RadLegendView(Context context) : base(context) { }

        public RadChartViewBase LegendProvider { get; set; }
    }
}
