/*
 * Data shapes for the star track widget: two row types that match field for field except that
 * OrderId and MonthOrder are nullable in the second, a display model with a scale range, an array
 * of point lists and flags that switch chart lines on, and a point type.
 */
using System.Collections.Generic;

namespace TorreRa.Models
{
    /// <summary>
    /// Result Model structure for StarTrack Widget Sps
    /// </summary>
    public partial class usp_EDGE4_StarTrackGetWidgetData_1_Result
    {
        public string Time1 { get; set; }
        public decimal? Val { get; set; }
        public string ParameterName { get; set; }
        public int OrderId { get; set; }
        public int MonthOrder { get; set; }
        public double? MinScale { get; set; }
        public double? MaxScale { get; set; }
        public string ReportTitle { get; set; }
        public string WidgetTitle { get; set; }

    }

    public partial class usp_EDGE4_StarTrackGetWidgetData_M_1_0_Result
    {
        public string Time1 { get; set; }
        public decimal? Val { get; set; }
        public string ParameterName { get; set; }
        public int? OrderId { get; set; }
        public int? MonthOrder { get; set; }
        public double? MinScale { get; set; }
        public double? MaxScale { get; set; }
        public string ReportTitle { get; set; }
        public string WidgetTitle { get; set; }
    }

    public class StarTrackWidgetDisplayModel
    {
        /// <summary>
        /// MinScale and MaxScale are plain doubles here, while both row types carry double?, so a
        /// null scale from a row needs a substitute value before it is stored here.
        /// </summary>
        public double MinScale { get; set; }
        public double MaxScale { get; set; }

        /// <summary>
        /// Each element of this array is its own list of points, so the points are grouped by
        /// element rather than held in one flat list.
        /// </summary>
        public List<StarTrackDataModel>[] Series { get; set; }

        public string DateRange { get; set; }
        public string  ReportURL { get; set; }
        public string WidgetTitle { get; set; }

        #region Checks to display the graph lines in the chart
        public bool Target3 { get; set; }
        public bool Target2 { get; set; }
        public bool Target1 { get; set; }
        public bool PreviousYear { get; set; }
        public bool MAT { get; set; }
        #endregion
        public bool IsDataAvailable { get; set; }
    }

    public class StarTrackLineSeriesModel
    {
        IList<StarTrackDataModel> LineSeriesList { get; set; }
    }

    public class StarTrackDataModel
    {
        public string ParameterName { get; set; }
        public int TimeInterval { get; set; }
        public double Value { get; set; }
    }
}
