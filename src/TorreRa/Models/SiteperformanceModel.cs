using System.Collections.Generic;

namespace TorreRa.Models
{
    /// <summary>
    /// Display model strucure for site performance graph- Represents the complete data for Display
    /// </summary>
    public class SitePerformanceDisplayModel
    {
        public LineSeriesDisplayDataModel LineSeriesData { get; set; }
        public ColumnSeriesDisplayDataModel ColumnSeriesData { get; set; }
        public BarSeriesDisplayDataModel BarSeriesData { get; set; }
    }

    /// <summary>
    /// Model structure for Series object
    /// </summary>
    public class SeriesModel
    {
        /// <summary>
        /// monthNo is a string here, while the stored-procedure result holds it as int?, so it must
        /// be converted when mapping.
        /// </summary>
        public string monthNo { get; set; }
        /// <summary>
        /// This is nullable so that months with no reading can be kept as gaps rather than zeros.
        /// </summary>
        public double? ConsumptionValue { get; set; }
        public int? Year { get; set; }
    }

    /// <summary>
    /// Structure for Barseries overall Data
    /// </summary> 
    public class EmptySeries
    {
        /// <summary>
        /// These rows carry only labels and no values, to give the axis months to show.
        /// </summary>
        public string monthName { get; set; }
        public string Date { get; set; }
    }
    /// <summary>
    /// Model for Baseries data
    /// </summary> 
    public class BarSeriesModel
    {
        public string TypeOfValue { get; set; }
        public double? ConsumptionValue { get; set; }
    }

    /// <summary>
    /// Model for Bar series object
    /// </summary>
    public class BarSeriesDisplayDataModel
    {
        public string BarSeriesUnit { get; set; }
        public string BarSeriesUnitType { get; set; }
        public IList<BarSeriesModel> CurrentSeriesData { get; set; }   // The current year series data for bar chart
        public IList<BarSeriesModel> RefSeriesData { get; set; }       // The reference year series data for bar chart
    }

    /// <summary>
    /// The Display model for Column series
    /// </summary>
    public class ColumnSeriesDisplayDataModel
    {
        public string SubHeadingTxt { get; set; }                      // The sub-heading(actually the parent graph title) - for Column chart
        public string CategoryLabelTxt { get; set; }                   // The Category label - for Column chart
        public string UnitName { get; set; }                           // The unit of the column chart category
        public string CategoryParameter { get; set; }
        /// <summary>
        /// This list is only filled when the reference year has no rows, so the column chart still
        /// has categories to plot.
        /// </summary>
        public IList<SeriesModel> ColumnEmptySeriesData { get; set; }  // The field for holding the reference year series data- When there is no data in Reference year
        public IList<SeriesModel> ColumnCurrentSeriesData { get; set; }// The current year series data for column chart
        public IList<SeriesModel> ColumnRefSeriesData { get; set; }    // The reference year series data for column chart
    }

    /// <summary>
    /// The Display model for Line series
    /// </summary>
    public class LineSeriesDisplayDataModel
    {
        public IList<SeriesModel> LineCurrentSeriesData { get; set; }  // The current year series data for line chart
        public IList<SeriesModel> LineRefSeriesData { get; set; }      // The reference year series data for line chart
        /// <summary>
        /// This plays the same fallback role as ColumnEmptySeriesData, but for the line chart.
        /// </summary>
        public IList<SeriesModel> LineEmptySeriesData { get; set; }    // The field for holding the reference year series data- When there is no data in Reference year
    }

    /// <summary>
    /// Result model structure for first Sp - usp_EDGE4_getSitePerformanceMainGraphData
    /// </summary>
    public partial class usp_EDGE4_getSitePerformanceMainGraphData_Result
    {
        public int? monthNo { get; set; }
        public double? Consumptionvalue { get; set; }
        public int? UnitTypeID { get; set; }
        public int? UnitID { get; set; }
        public string UnitName { get; set; }
        public string siterefno { get; set; }
        public string SiteName { get; set; }
        /// <summary>
        /// Current-period and reference-period rows come back together in one result set and are
        /// split on this flag.
        /// </summary>
        public bool? IsRefPeriod { get; set; }
        public int? deviceCategoryID { get; set; }
        public string DataHeadingText { get; set; }
        public string DeviceCategoryName { get; set; }
        public string DisplayUnitName { get; set; }
        /// <summary>
        /// The IsCumulative flag affects how consumption values are read. Treat monthly values
        /// accordingly when aggregating.
        /// </summary>
        public bool? IsCumulative { get; set; }
        /// <summary>
        /// This monthYearDate is a preformatted string, not a DateTime, so ordering must use
        /// monthNo.
        /// </summary>
        public string monthYearDate { get; set; }
    }

    /// <summary>
    /// Result model structure for second Sp - usp_EDGE4_getDeviceCategoriesForSitePerformanceGraph
    /// </summary>
    public partial class usp_EDGE4_getDeviceCategoriesForSitePerformanceGraph_Result
    {
        public string DeviceCategory { get; set; }
        public int CategoryID { get; set; }
        public int? UtilityID { get; set; }
    }

    /// <summary>
    /// Result model structure for Sp - usp_EDGE4_getAllUnitListForSiteCategory
    /// </summary>
    public partial class usp_EDGE4_getAllUnitListForSiteCategory_Result
    {
        public string UnitID { get; set; }
        public string UnitName { get; set; }
        public string UnitDesc { get; set; }
        /// <summary>
        /// IsNormalizedUnit is an int flag, not a bool, so test it against a value rather than
        /// treating it as true or false.
        /// </summary>
        public int IsNormalizedUnit { get; set; }
    }
}
