/*
 * One row of portfolio performance graph data for a site and unit. Consumption, historic
 * consumption and savings are decimals; percentages and targets are nullable doubles; period,
 * dates and an IsEnabled int complete the row. Mixing these with double-based models needs
 * explicit decimal and double conversions.
 */
using System;

namespace TorreRa.Models
{
    public partial class usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result
    {
        public int PortfolioID { get; set; }
        public string siteRefNo { get; set; }
        public string unitname { get; set; }
        public int unitid { get; set; }
        public string UnitDisplayName { get; set; }
        public decimal ActualConsumption { get; set; }
        public decimal historicConsumption { get; set; }
        public Nullable<int> PeriodType { get; set; }
        public decimal Savings { get; set; }
        public string PeriodDescription { get; set; }
        public Nullable<double> PercentageSavings { get; set; }
        public Nullable<double> PercentageTarget { get; set; }
        public Nullable<System.DateTime> DateFrom { get; set; }
        public Nullable<System.DateTime> DateTo { get; set; }
        public Nullable<int> IsEnabled { get; set; }
        public Nullable<double> TargetSavings { get; set; }
    }
}
