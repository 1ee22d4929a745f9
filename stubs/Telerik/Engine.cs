// Stand-in for Telerik UI for Xamarin.Android (Com.Telerik.Widget.Chart.Engine.*): bindings, chart nodes and data points.
using System.Globalization;
using Java.Lang;
using Com.Telerik.Widget.Chart.Visualization.Common;

namespace Com.Telerik.Widget.Chart.Engine.Databinding
{
    /// <summary>Reads a category or value out of a data item; the app subclasses it.</summary>
    public abstract class DataPointBinding : Object
    {
        public abstract Object GetValue(Object p0);
    }
}

namespace Com.Telerik.Widget.Chart.Engine.ElementTree
{
    /// <summary>A node of the chart's element tree; Presenter is the series that shows it.</summary>
    public class ChartNode : Object
    {
        public ChartNode Parent { get; internal set; }
        public ChartSeries Presenter { get; internal set; }
    }
}

namespace Com.Telerik.Widget.Chart.Engine.DataPoints
{
    using Com.Telerik.Widget.Chart.Engine.ElementTree;

    /// <summary>One point made from one item of a series' Data; DataItem is that same item.</summary>
    public abstract class DataPoint : ChartNode
    {
        public Object DataItem { get; internal set; }
        public double Value { get; internal set; }
        public bool IsSelected { get; internal set; }

        internal abstract string Label { get; }

        internal static string Format(double value) => value.ToString("G", CultureInfo.InvariantCulture);
    }

    public class CategoricalDataPoint : DataPoint
    {
        public Object Category { get; internal set; }

        internal override string Label => Category?.ToString();
    }

    public class PieDataPoint : DataPoint
    {
        internal int Index { get; set; }

        /// <summary>The legend title (only a legend asks for it on a device, so a failing override falls back to the index).</summary>
        internal override string Label
        {
            get
            {
                string title = null;
                try { title = ((Visualization.PieChart.PieSeries)Presenter).TitleOf(this); }
                catch (System.Exception) { }
                return title ?? Index.ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}
