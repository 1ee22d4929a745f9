/*
 * Defines a widget display model with a top grid and a scrolling list, plus a legend row, a scroll
 * row and five raw result rows for chart setups, chart data and sites. The top grid holds a donut
 * chart ID, title, name-value sections and an error text. The portfolio and site result types
 * differ in nullability: DonutChartSetupID is int versus int?, IsDefault is int? versus bool?, and
 * SectionID is string versus int?. Shared code must convert each of these.
 */
using System;
using System.Collections.Generic;

namespace TorreRa.Models
{    
    public class SavingsWidgetDisplayModel
    {
        public bool IsDataAvailable { get; set; }
        public TopGridModel topGridData { get; set; }
        public IList<ScrollGridModel> scrollgridList { get; set; }
    }

    public class TopGridModel
    {
        public string HeaderLabel { get; set; }
        public int DonutChartSetupID { get; set; }
        public string DonutChartTitle { get; set; }
        public IList<SavingsChartSeries> savingsChartSeries{ get; set; }

        /// <summary>
        /// Sits beside the chart fields, so a top grid can hold sections and error text at once;
        /// nothing here makes them exclusive.
        /// </summary>
        public string ErrorMessage { get; set; }

    }
    public class LegendDataModel
    {
        public string RectColor { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Nothing here derives PercentageValue from SectionValue. For sections 30 and 70, the
        /// first share is 30 / (30 + 70) * 100 = 30, and it must be computed and stored by the
        /// caller.
        /// </summary>
        public double PercentageValue { get; set; }

        public double SectionValue { get; set; }
    }
    public class ScrollGridModel
    {
        public int DonutChartSetupID { get; set; }
        public string DonutChartTitle { get; set; }
        public string DeviceCategory { get; set; }
    }

    public class usp_EDGE4_GetPortfolioDonutChartSetupsForApp_Result
    {
        public int DonutChartSetupID { get; set; }
        public string DonutChartTitle { get; set; }
        public string DeviceCategory { get; set; }
        public Nullable<int> IsDefault { get; set; }
        public string DataDisplayType { get; set; }
    }

    public class SavingsChartSeries
    {
        public string SectionName { get; set; }
        /// <summary>
        /// A non-nullable double, while SectionValue in both data results is
        /// Nullable&lt;double&gt;, so a null section needs a fallback when copied.
        /// </summary>
        public double SectionValue { get; set; }

    }

    public class usp_EDGE4_GetPortfolioDonutChartSetupData_Result
    {
        public Nullable<int> UnitTypeID { get; set; }
        public Nullable<int> UnitID { get; set; }
        public string SectionID { get; set; }
        public string SectionName { get; set; }
        public Nullable<double> SectionValue { get; set; }
        public string UnitName { get; set; }
        public string DataComparisonType { get; set; }
        public string DonutChartDataType { get; set; }
        public string DonutChartTitle { get; set; }
        /// <summary>
        /// CompareWith, DataComparisonType and DonutChartDataType are free text, so the type does
        /// not limit their values.
        /// </summary>
        public string CompareWith { get; set; }
    }

    public class usp_EDGE4_getAllSitesForPortfolioDonutChartSetup_Result
    {
        public int ID { get; set; }
        public string SiteRefNo { get; set; }
    }


    public class usp_EDGE4_GetSiteDonutChartSetupsForApp_Result
    {
        public Nullable<int> DonutChartSetupID { get; set; }
        public string DonutChartTitle { get; set; }
        public Nullable<bool> IsDefault { get; set; }
        public string UnitType { get; set; }
        public string DataDisplayType { get; set; }
    }

    public class usp_EDGE4_GetSiteDonutChartSetupData_Result
    {
        public Nullable<int> UnitTypeID { get; set; }
        public Nullable<int> UnitID { get; set; }
        public Nullable<int> SectionID { get; set; }
        public string SectionName { get; set; }
        public Nullable<double> SectionValue { get; set; }
        public string UnitName { get; set; }
        public string DataComparisonType { get; set; }
        public string DonutChartDataType { get; set; }
        public string DonutChartTitle { get; set; }
        public string CompareWith { get; set; }
    }
}
