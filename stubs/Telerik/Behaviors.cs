// Stand-in for Telerik UI for Xamarin.Android chart behaviours (Com.Telerik.Widget.Chart.Visualization.Behaviors):
// a tapped data point runs the tooltip content adapter and the selection listener.
using Java.Lang;
using Android.Content;
using Android.Widget;
using Com.Telerik.Android.Primitives.Widget.Tooltip.Contracts;
using Com.Telerik.Widget.Chart.Engine.DataPoints;
using Com.Telerik.Widget.Chart.Visualization.Common;
using AView = global::Android.Views.View;

namespace Com.Telerik.Widget.Chart.Visualization.Behaviors
{
    public enum ChartSelectionMode { None, Single, Multiple }

    public abstract class ChartBehavior : Object
    {
        internal abstract void OnTap(RadChartViewBase chart, DataPoint point);
    }

    /// <summary>A behaviour that shows a popup over the chart: the popup view is the chart's child while shown.</summary>
    public abstract class ChartPopupBehavior : ChartBehavior
    {
        RadChartViewBase owner;
        AView popup;

        public bool IsTooltipDisplayed => popup != null;

        internal void Open(RadChartViewBase chart, AView content)
        {
            Close();
            owner = chart;
            popup = content;
            chart.AddView(content);
        }

        public void Close()
        {
            if (popup == null)
                return;
            owner.RemoveView(popup);
            popup = null;
            owner = null;
        }
    }

    public abstract class ChartTooltipContentAdapter : Object, ITooltipContentAdapter
    {
        readonly Context context;

        protected ChartTooltipContentAdapter(Context context) { this.context = context; }

        /// <summary>Default content: "category: value" of the first point.</summary>
        public virtual AView GetView(params Object[] p0)
        {
            var point = p0 == null || p0.Length == 0 ? null : p0[0] as DataPoint;
            return new TextView(context) { Text = point == null ? "" : point.Label + ": " + DataPoint.Format(point.Value) };
        }
    }

    public class ChartTooltipBehavior : ChartPopupBehavior
    {
        ChartTooltipContentAdapter adapter;

        /// <summary>
        /// The context is not kept here, unlike Telerik's ChartTooltipBehavior, which uses it to
        /// build the tooltip popup it shows.
        /// </summary>
        public ChartTooltipBehavior(Context context) { }

        /// <summary>
        /// This flag is only stored and nothing in this stub reads it, whereas in Telerik it
        /// decides whether the default tooltip styling is applied.
        /// </summary>
        public bool ApplyDefaultStyles { get; set; } = true;

        public void SetContentAdapter(ChartTooltipContentAdapter contentAdapter) { adapter = contentAdapter; }

        internal override void OnTap(RadChartViewBase chart, DataPoint point)
        {
            var content = adapter?.GetView(new Object[] { point });
            if (content != null)
                Open(chart, content);
        }
    }

    public interface IChartSelectionChangeListener : global::Android.Runtime.IJavaObject
    {
        void OnSelectionChanged(ChartSelectionContext p0);
    }

    public class ChartSelectionContext : Object
    {
        readonly DataPoint selected;

        internal ChartSelectionContext(DataPoint selected) { this.selected = selected; }

        public DataPoint SelectedDataPoint() => selected;
    }

    /// <summary>Single mode: a tap selects the point, or deselects it if it was selected; the listener then hears of it.</summary>
    public class ChartSelectionBehavior : ChartBehavior
    {
        IChartSelectionChangeListener listener;
        DataPoint selected;

        public ChartSelectionMode DataPointsSelectionMode { get; set; }

        public void SetSelectionChangeListener(IChartSelectionChangeListener l) { listener = l; }

        internal override void OnTap(RadChartViewBase chart, DataPoint point)
        {
            if (DataPointsSelectionMode == ChartSelectionMode.None)
                return;
            if (DataPointsSelectionMode == ChartSelectionMode.Single && selected != null && selected != point)
                SetSelected(selected, false);
            SetSelected(point, !point.IsSelected);
            selected = point.IsSelected ? point : null;
            listener?.OnSelectionChanged(new ChartSelectionContext(selected));
        }

        static void SetSelected(DataPoint point, bool value)
        {
            point.IsSelected = value;
            point.Presenter.RaiseDataPointSelectionChanged(point);
        }
    }
}
