// Stand-in for Telerik UI for Xamarin.Android (Com.Telerik.*): small types and enums.
using Java.Lang;
using Android.Runtime;

namespace Com.Telerik.Android.Common
{
    public interface IFunction : IJavaObject
    {
        Object Apply(Object argument);
    }
}

namespace Com.Telerik.Android.Primitives.Widget.Tooltip.Contracts
{
    /// <summary>Supplies the view a tooltip shows for the given data points.</summary>
    public interface ITooltipContentAdapter
    {
        global::Android.Views.View GetView(params Object[] p0);
    }
}

namespace Com.Telerik.Widget.Chart.Engine.Axes
{
    /// <summary>Handed to an axis label converter: the tick's value.</summary>
    public class MajorTickModel : Object
    {
        readonly double value;

        public MajorTickModel(double value) { this.value = value; }

        public double Value() => value;
    }
}

namespace Com.Telerik.Widget.Chart.Engine.Axes.Common
{
    public enum AxisHorizontalLocation { Left, Right }

    public enum AxisLabelFitMode { None, MultiLine, Rotate }

    public enum AxisPlotMode { BetweenTicks, OnTicks, OnTicksPadded }

    public enum AxisLastLabelVisibility { Visible, Hidden, Clip }
}

namespace Com.Telerik.Widget.Chart.Engine.ChartAreas
{
    /// <summary>Start angle and sweep of a pie, in degrees; the stand-in draws no pie, so it keeps neither.</summary>
    public class AngleRange : Object
    {
        public AngleRange(float startAngle, float sweepAngle)
        {
        }
    }
}

namespace Com.Telerik.Widget.Chart.Engine.Series.Combination
{
    public enum ChartSeriesCombineMode { None, Cluster, Stack, Stack100 }
}

namespace Com.Telerik.Widget.Palettes
{
    using System.Collections.Generic;

    /// <summary>Fill and stroke colours (ARGB ints) of one palette entry.</summary>
    public class PaletteEntry : Object
    {
        public int Fill { get; set; }
        public int Stroke { get; set; }
    }

    /// <summary>Colours by series family ("Bar", "Line"...) and series index; entries are created on first use.</summary>
    public class ChartPalette : Object
    {
        readonly Dictionary<(string, int), PaletteEntry> entries = new Dictionary<(string, int), PaletteEntry>();

        public PaletteEntry GetEntry(string family) => GetEntry(family, 0);

        public PaletteEntry GetEntry(string family, int index)
        {
            if (!entries.TryGetValue((family, index), out var entry))
                entries[(family, index)] = entry = new PaletteEntry();
            return entry;
        }
    }
}
