/*
 * Defines a raw result row, a display model with four time series and min and max bounds, a
 * top-grid header and a time-value point type. Each raw row carries two usage and two temperature
 * readings as separate nullable doubles. Building the series therefore means making one
 * EcoEyeDataModel per row per series, and handling nulls by a fallback or a skip, since
 * EcoEyeDataModel.Value is not nullable.
 */
using System;
using System.Collections.Generic;

namespace TorreRa.Models
{
    public class EcoEyeWidgetDisplayModel
    {
        public EcoEyeTopGridDisplayModel topGridData { get; set; }
        /// <summary>
        /// The consumption and temperature bounds are separate doubles that default to 0, and
        /// nothing here checks that a minimum stays below its maximum.
        /// </summary>
        public double MaximumConsumptionValue { get; set; }
        public double MaximumTempValue { get; set; }
        public double MinimumConsumptionValue { get; set; }
        public double MinimumTempValue { get; set; }
        public IList<EcoEyeDataModel> ReportDateUsageSeries { get; set; }
        public IList<EcoEyeDataModel> SimilarPeriodSeries { get; set; }
        public IList<EcoEyeDataModel> ReportDateTempSeries { get; set; }
        public IList<EcoEyeDataModel> SimilarPeriodTempSeries { get; set; }
        public bool IsDataAvailable { get; set; }
    }

    public class EcoEyeTopGridDisplayModel
    {
       public string WidgetTitle { get; set; }
        public string ReportURL { get; set; }
        /// <summary>
        /// CompareDate and ReportDate are preformatted strings, not DateTime values.
        /// </summary>
        public string CompareDate { get; set; }
        public string ReportDate { get; set; }
    }

    public class usp_EDGE4_EcoEyeWidgetGetData_Result1
    {
        public int RowId { get; set; }
        public DateTime time1 { get; set; }
        public Nullable<double> YesterdayUsage { get; set; }
        public Nullable<double> YesterdayTemp { get; set; }
        public Nullable<double> PreviousTempData { get; set; }
        public Nullable<double> PreviousConsumption { get; set; }
        public string OTime { get; set; }
        /// <summary>
        /// The two estimate flags are nullable, so each can be true, false or have no value.
        /// </summary>
        public Nullable<bool> IsTime1Estimated { get; set; }
        public Nullable<bool> IsPreviousTime1Estimated { get; set; }
        public Nullable<double> TotalYesterday { get; set; }
        public Nullable<double> TotalLastDay { get; set; }
        public string WidgetTitle { get; set; }
        public string ReportURL { get; set; }
        public Nullable<double> MinConsumption { get; set; }
        public Nullable<double> MinTemp { get; set; }
        public string Dayname { get; set; }
        public int TimeGroup { get; set; }
        public string CompareDate { get; set; }
        /// <summary>
        /// A single string, not a collection, so any list structure inside it is not expressed in
        /// the type.
        /// </summary>
        public string CriteriaList { get; set; }
        public int CompareOptionId { get; set; }
    }
    public class EcoEyeDataModel
    {
        public DateTime TimeInterval { get; set; }
        public double Value { get; set; }
    }
}
