/*
 * Holds one savings row: three nullable doubles for consumption, savings and an equivalent object
 * count, a unit, text describing the object, and an optional data type ID.
 */
using System;

namespace TorreRa.Models
{
    public partial class EcoSavingsModel
    {
        public Nullable<double> CurrentPeriodConsumptionValue { get; set; }
        public string ConsumptionUnit { get; set; }
        public Nullable<double> SavingsValue { get; set; }
        /// <summary>
        /// A double, so fractional counts such as 2.5 can be stored.
        /// </summary>
        public Nullable<double> EquivalentNumberOfObjects { get; set; }
        public string ObjectName { get; set; }
        public string ObjectDescription { get; set; }
        public string ParameterName { get; set; }
        public Nullable<int> DataTypeID { get; set; }
        public string ObjectDetailDescription { get; set; }

    }
}
