/*
 * Defines four types and a wrapper. The raw result row has nearly all members nullable.
 * SemiCircleDataModel holds the numbers as plain values, and SemiCircleDataModelForDisplay repeats
 * it with Value as a string. The wrapper holds a list of data models, a list of name-amount
 * category pairs and an availability flag. Mapping a raw row to SemiCircleDataModel needs
 * fallbacks for CategoryID, UtilityID and ReportPeriodValue, because the target fields are not
 * nullable.
 */
using System;
using System.Collections.Generic;

namespace TorreRa.Models
{
    public class usp_EDGE4_getSitePerformanceSemiCircleData_Result
    {
        public int ID { get; set; }
        public Nullable<int> MeterEntityID { get; set; }
        public Nullable<int> DSSMSetupID { get; set; }
        public Nullable<int> CategoryID { get; set; }
        public Nullable<int> UtilityID { get; set; }
        public Nullable<int> DeviceTypeID { get; set; }
        public string CategoryName { get; set; }
        public Nullable<double> ReportPeriodValue { get; set; }
        public Nullable<int> UnitTypeID { get; set; }
        public Nullable<int> UnitID { get; set; }
        public string UnitText { get; set; }

        public string CategoryFullName { get; set; }
    }

    public class SemiCircleDataModel
    {
        public int CategoryID { get; set; }
        public int UtilityID { get; set; }
        public string Heading { get; set; }
        public double Value { get; set; }
        public string UnitName { get; set; }
        public string LabelColor { get; set; }

        public string TooltipText { get; set; }
    }

    public class SemiCircleDataModelForDisplay
    {
        public int CategoryID { get; set; }
        public int UtilityID { get; set; }
        public string Heading { get; set; }
        /// <summary>
        /// A string, so any number formatting must already be applied when the value is stored
        /// here.
        /// </summary>
        public string Value { get; set; }
        public string UnitName { get; set; }
        public string LabelColor { get; set; }

        public string TooltipText { get; set; }
    }
    public  class SemiCircleDisplayModel
    {
        public IList<SemiCircleDataModel> semiCircleDataList { get; set; }

        /// <summary>
        /// Holds CategoryModel pairs rather than the data models, so its count can differ from that
        /// of semiCircleDataList.
        /// </summary>
        public IList<CategoryModel> categorySeries { get; set; }

        /// <summary>
        /// Defaults to false, so a model built without setting it reports no data.
        /// </summary>
        public bool isDataAvailable { get; set; }
    }

    public class CategoryModel
    {
        public string Name { get; set; }

        public double Amount { get; set; }
    }
}
