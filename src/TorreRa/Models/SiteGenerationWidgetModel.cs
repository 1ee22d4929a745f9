/*
 * Data shapes for the site generation widget: a row type whose numeric and date fields are
 * nullable, and a display model made of a top grid of string figures and an area chart of two
 * series of time and value points.
 */
using System;
using System.Collections.Generic;

namespace TorreRa.Models
{
    /// <summary>
    /// Display model for Site Generation widget data
    /// </summary>
    public class SiteGenerationWidgetDisplayModel
    {
        public SiteGenerationTopGridModel topGridData { get; set; }
        public SiteGenerationAreaChartModel areaChartData { get; set; }
        public bool IsDataAvailable { get; set; }
    }

    /// <summary>
    /// Result Model structure for Site GenerationWidget Sps
    /// </summary>
    public partial class usp_EDGE4_SiteGenerationGetWidgetData_Result
    {
        /// <summary>
        /// Time1 and PreviousDay are DateTime? here, but the top grid holds PreviousDayDate and
        /// DateRange as strings, so any date shown there must first be formatted as text.
        /// </summary>
        public DateTime? Time1 { get; set; }
        public double? Increment { get; set; }
        public string DeviceId { get; set; }
        public int? UnitTypeId { get; set; }
        public int? UnitId { get; set; }
        public string WidgetTitle { get; set; }
        public string MaxLoad { get; set; }
        public string TotalProduction { get; set; }
        public string Last30DaysAverage { get; set; }
        public int? IdPerDevice { get; set; }
        public DateTime? PreviousDay { get; set; }
        public string Unit { get; set; }
        public int? UtilityID { get; set; }
        public int? SiteGenerationTypeID { get; set; }
        public int? GraphPeriodId { get; set; }
    }

    /// <summary>
    /// Model for Top grid values
    /// </summary>
    public class SiteGenerationTopGridModel
    {
        public string WidgetTitle { get; set; }
        public string MaxLoad { get; set; }
        public string TotalProduction { get; set; }
        public string Last30DaysAverage { get; set; }
        public string UnitName { get; set; }
        public string PreviousDayDate { get; set; }
        public string ImageSourceTypeID { get; set; }
        public string DateRange { get; set; }
    }

    /// <summary>
    /// Model for the graph
    /// </summary>
    public class SiteGenerationAreaChartModel
    {
        public IList<GenerationData> series1 { get; set; }
        public IList<GenerationData> series2 { get; set; }
    }

    /// <summary>
    /// model for Area chart series
    /// </summary>
    public class GenerationData
    {
        public string TimeValue { get; set; }
        /// <summary>
        /// This is a non-nullable double, unlike the row's double? Increment, so a null increment
        /// must become some number before it goes into a series point.
        /// </summary>
        public double Increament { get; set; }
    }
}
