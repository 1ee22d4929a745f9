/*
 * Data shapes for the electricity donut chart: a row type whose fields are all strings or nullable
 * values, a display model that pairs a unit name with two lists of category and value pairs, and
 * that pair type, whose value is a non-nullable double.
 */
using System.Collections.Generic;

namespace TorreRa.Models
{
    /// <summary>
    /// For ElectricityDonutWidget method
    /// </summary>
    public partial class usp_EDGE4_MARSSummaryReviewTrackingGraph_MVC_DynamicCategories_Result
    {
        public string siterefno { get; set; }
        public string DeviceCategory { get; set; }
        public string unitName { get; set; }
        public int? categoryID { get; set; }
        public int? utilityTypeId { get; set; }
        public double? ConsumptionValue { get; set; }
        public bool? isReference { get; set; }
        public int? unitTypeId { get; set; }
        public int? unitID { get; set; }
        public string catDisplayname { get; set; }

    }

    public class ElectricityDisplayModel
    {
        public string UnitName { get; set; }

        public IList<ConsumptionModel> CurrentConsumptionSeries { get; set; }   // The current year series data for Electricity donut chart
        public IList<ConsumptionModel> RefConsumptionSeries { get; set; }       // The reference year series data for Electricity donut chart
        public bool IsDataAvailable { get; set; }
    }

    public class ConsumptionModel
    {
        public string DeviceCategory { get; set; }
        /// <summary>
        /// Unlike the row type's double? ConsumptionValue, this field cannot hold null, so a null
        /// row value has to be replaced by some number before it is stored here.
        /// </summary>
        public double ConsumptionValue { get; set; }
    }
}
