/*
 * Defines a raw result row, a time-value point and a display model with a device series and a
 * profile series. Time1 in the raw row is a string while TimeInterval is a DateTime, so building a
 * series means parsing each Time1. DeviceVal and ProfileVal are nullable while Value is not, so
 * each null needs a fallback or a skip.
 */
using System;
using System.Collections.Generic;

namespace TorreRa.Models
{
    public class usp_EDGE4_EcoTrackWidgetGetData_Result
    {
        public string SiteRefNo { get; set; }
        public string DeviceId { get; set; }
        public Nullable<int> ProfileId { get; set; }
        public string Time1 { get; set; }
        public Nullable<double> DeviceVal { get; set; }
        public Nullable<double> ProfileVal { get; set; }
        /// <summary>
        /// A nullable DateTime kept apart from the string Time1.
        /// </summary>
        public Nullable<System.DateTime> ProfileDateTime { get; set; }
        public string ReportPath { get; set; }
        public string WidgetTitle { get; set; }
        public string UnitName { get; set; }
    }

    public class EcoTrackDataModel
    {
        public DateTime TimeInterval { get; set; }
        public double Value { get; set; }
    }

    public class EcoTrackWidgetDisplayModel
    {
        public string WidgetTitle { get; set; }
        public string ReportURL { get; set; }
        public string DateRange { get; set; }
        public IList<EcoTrackDataModel> ProfileSeries { get; set; }
        public IList<EcoTrackDataModel> DeviceSeries { get; set; }
        public bool IsDataAvailable { get; set; }
        /// <summary>
        /// Spelled UntiName, unlike UnitName in the raw row, so mapping by matching names does not
        /// pair the two.
        /// </summary>
        public string UntiName { get; set; }
    }
}
