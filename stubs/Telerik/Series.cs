// Stand-in for Telerik UI for Xamarin.Android chart series (Com.Telerik.Widget.Chart.Visualization.*): a series turns
// each item of its Data into a data point through its bindings; nothing is drawn.
using System.Collections.Generic;
using System.Globalization;
using Java.Lang;
using Com.Telerik.Widget.Chart.Engine.ChartAreas;
using Com.Telerik.Widget.Chart.Engine.Databinding;
using Com.Telerik.Widget.Chart.Engine.DataPoints;
using Com.Telerik.Widget.Chart.Engine.ElementTree;
using Com.Telerik.Widget.Chart.Engine.Series.Combination;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes;

namespace Com.Telerik.Widget.Chart.Visualization.Common
{
    public abstract class ChartSeries : Object
    {
        readonly ChartNode model;
        DataPointBinding valueBinding;
        Java.Util.ArrayList data;
        List<DataPoint> points;
        List<Object> pointItems;

        protected ChartSeries()
        {
            model = new ChartNode();
            model.Presenter = this;
        }

        public DataPointBinding ValueBinding { get => valueBinding; set { valueBinding = value; points = null; } }
        public Java.Util.ArrayList Data { get => data; set { data = value; points = null; } }
        public bool CanApplyPalette { get; set; } = true;
        public string LegendTitle { get; set; }

        /// <summary>
        /// Nothing in this stub calls this hook because its series have no selected state of their
        /// own, whereas Telerik calls it when a series' IsSelected value changes.
        /// </summary>
        protected virtual void OnIsSelectedChanged() { }

        protected virtual void OnDataPointSelectionChanged(DataPoint p0) { }

        internal void RaiseDataPointSelectionChanged(DataPoint point) => OnDataPointSelectionChanged(point);

        internal void Invalidate() => points = null;

        /// <summary>The points for the current Data (null values give none), rebuilt when the items change.</summary>
        internal List<DataPoint> Points
        {
            get
            {
                var items = new List<Object>();
                for (int i = 0, n = data?.Size() ?? 0; i < n; i++)
                    items.Add(data.Get(i));
                if (points != null && SameItems(items))
                    return points;
                pointItems = items;
                points = new List<DataPoint>();
                if (valueBinding == null)
                    return points;
                foreach (var item in items)
                {
                    double? value = ToDouble(valueBinding.GetValue(item));
                    if (value == null)
                        continue;
                    var point = CreatePoint(item, points.Count);
                    point.DataItem = item;
                    point.Value = value.Value;
                    point.Parent = model;
                    point.Presenter = this;
                    points.Add(point);
                }
                return points;
            }
        }

        bool SameItems(List<Object> items)
        {
            if (items.Count != pointItems.Count)
                return false;
            for (int i = 0; i < items.Count; i++)
                if (!ReferenceEquals(items[i], pointItems[i]))
                    return false;
            return true;
        }

        internal abstract DataPoint CreatePoint(Object item, int index);

        /// <summary>The Telerik type this series is (or derives from), and its legend title.</summary>
        internal string Describe()
        {
            var type = GetType();
            while (type.Assembly != typeof(ChartSeries).Assembly)
                type = type.BaseType;
            return LegendTitle == null ? type.Name : type.Name + " \"" + LegendTitle + "\"";
        }

        /// <summary>A bound value as a number: Java/boxed numbers print as invariant numbers; null means no point.</summary>
        internal static double? ToDouble(Object value)
        {
            if (value == null)
                return null;
            return double.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : (double?)null;
        }
    }
}

namespace Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series
{
    using Com.Telerik.Widget.Chart.Visualization.Common;

    public abstract class CartesianSeries : ChartSeries
    {
        public CartesianAxis VerticalAxis { get; set; }
        public CartesianAxis HorizontalAxis { get; set; }
    }
}

namespace Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical
{
    /// <summary>A series whose points also carry a category from CategoryBinding.</summary>
    public abstract class CategoricalSeries : CartesianSeries
    {
        DataPointBinding categoryBinding;

        public DataPointBinding CategoryBinding { get => categoryBinding; set { categoryBinding = value; Invalidate(); } }
        public int StrokeColor { get; set; }
        public int FillColor { get; set; }
        public float StrokeThickness { get; set; }

        internal override DataPoint CreatePoint(Object item, int index) =>
            new CategoricalDataPoint { Category = categoryBinding?.GetValue(item) };
    }

    public class LineSeries : CategoricalSeries
    {
    }

    public class AreaSeries : CategoricalSeries
    {
    }

    public class SplineAreaSeries : AreaSeries
    {
    }

    public class BarSeries : CategoricalSeries
    {
        public ChartSeriesCombineMode CombineMode { get; set; }
    }
}

namespace Com.Telerik.Widget.Chart.Visualization.PieChart
{
    using Com.Telerik.Widget.Chart.Visualization.Common;

    public class SliceStyle : Object
    {
        public int FillColor { get; set; }
    }

    public class PieSeries : ChartSeries
    {
        public IList<SliceStyle> SliceStyles { get; set; }
        public AngleRange AngleRange { get; set; } = new AngleRange(270, 360);
        public bool ShowLabels { get; set; } = true;

        /// <summary>The legend text of a slice; null leaves the slice untitled.</summary>
        protected virtual string GetLegendTitle(PieDataPoint point) => null;

        internal string TitleOf(PieDataPoint point) => GetLegendTitle(point);

        internal override DataPoint CreatePoint(Object item, int index) => new PieDataPoint { Index = index };
    }

    public class DoughnutSeries : PieSeries
    {
        public float InnerRadiusFactor { get; set; }
    }
}
