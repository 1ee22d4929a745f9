/*
 * Defines a parameter bag for a portfolio page, a raw per-site graph row, a unit ID-name pair and
 * a device category row. The parameter bag keeps portfolioId, dateOfInterest and LoginId as
 * strings, so numeric or date use needs parsing. Its bools default to false.
 */
using System;

namespace TorreRa.Models
{
    public class PortfolioPageiOSParameters
    {
        public string portfolioId { get; set; }
        public string dateOfInterest { get; set; }
        public string LoginName { get; set; }
        public string SiteRefNo { get; set; }
        public string LoginId { get; set; }
        public bool IsPortfolioLevel { get; set; }

        public int WidgetSetUpId { get; set; }
        public string DefaultName { get; set; }
        public bool IsRennerenType { get; set; }
    }

    public partial class usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result
    {
        public string siterefno { get; set; }
        public string SiteName { get; set; }
        /// <summary>
        /// Consumptionvalue and NLAValue are nullable doubles held side by side, and either can be
        /// absent on its own.
        /// </summary>
        public Nullable<double> Consumptionvalue { get; set; }
        public string UnitName { get; set; }
        public Nullable<bool> IsRefPeriod { get; set; }
        public Nullable<int> regionID { get; set; }
        public Nullable<double> NLAValue { get; set; }
        public string WeatherStationID { get; set; }
        public string RefPeriodText { get; set; }
        public Nullable<int> UnitTypeID { get; set; }
        public Nullable<int> UnitID { get; set; }
        public string DeviceCategoryName { get; set; }
        public string DisplayUnitName { get; set; }
        /// <summary>
        /// The only non-nullable member of this row; it defaults to false.
        /// </summary>
        public bool IsSelected { get; set; }
    }

    public class usp_EDGE4_getAllUnitListForPortfolioCategory
    {
        /// <summary>
        /// A string here, while UnitID in the graph row is Nullable&lt;int&gt;, so matching the two
        /// needs conversion.
        /// </summary>
        public string UnitID { get; set; }
        public string UnitName { get; set; }

        
    }
    public class usp_EDGE4_getDeviceCategoriesForPortfolioPerformanceGraph_Result
    {
        public string DeviceCategory { get; set; }
        public Nullable<int> CategoryID { get; set; }
        public Nullable<int> UtilityID { get; set; }
    }
}
