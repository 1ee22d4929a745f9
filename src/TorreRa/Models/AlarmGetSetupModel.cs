/*
 * Holds one alarm setup as a flat set of read-write auto-properties, with no logic, validation or
 * defaults beyond those of C#. Value-type members such as the IDs, Delay and the flags start at 0
 * or false, strings start as null, and CreatedDate starts at DateTime.MinValue until assigned.
 * Only the members typed Nullable<T> can hold no value at all, so a reader of those must check
 * HasValue or pick a fallback.
 */
using System;

namespace TorreRa.Models
{
    public partial class AlarmGetSetupModel
    {
        public int SetupID
        {
            get; set;
        }

        public int LicenseID
        {
            get; set;
        }

        public string SetupName
        {
            get; set;
        }
        public string SiteRefNo
        {
            get; set;
        }
        public int UtilityTypeID
        {
            get; set;
        }
        public int SourceTypeID
        {
            get; set;
        }
        public string SourceID
        {
            get; set;
        }
        public int SourceUnitTypeID
        {
            get; set;
        }
        public int SourceUnitID
        {
            get; set;
        }
        public int Delay
        {
            get; set;
        }
        public bool IsAutoReset
        {
            get; set;
        }
        /// <summary>
        /// AutoResetDelay is nullable while IsAutoReset is a plain bool; nothing here ties them
        /// together, so a delay can be absent while IsAutoReset is true.
        /// </summary>
        public Nullable<int> AutoResetDelay
        {
            get; set;
        }
        public int TimeTypeID
        {
            get; set;
        }
        /// <summary>
        /// StartTime is a string rather than a time type, so no format is checked when it is
        /// assigned.
        /// </summary>
        public string StartTime
        {
            get; set;
        }
        public double DateNumber
        {
            get; set;
        }
        public int DateTypeID
        {
            get; set;
        }
        public Nullable<bool> PredictAlarm
        {
            get; set;
        }
        public int ActionTypeID
        {
            get; set;
        }
        public int CriteriaID
        {
            get; set;
        }
        /// <summary>
        /// AboveHysteresis and BelowHysteresis are independent doubles; nothing here compares one
        /// with the other.
        /// </summary>
        public double AboveHysteresis
        {
            get; set;
        }
        public double BelowHysteresis
        {
            get; set;
        }
        public bool IsAutoAttachToMARS
        {
            get; set;
        }
        public bool AttachGraph
        {
            get; set;
        }
        public int SubjectTemplateID
        {
            get; set;
        }
        public string MessageHeader
        {
            get; set;
        }
        public int EmailContentTemplateID
        {
            get; set;
        }
        public int SMSContentTemplateID
        {
            get; set;
        }
        public bool IsUploaded
        {
            get; set;
        }
        public bool IsEnabled
        {
            get; set;
        }
        public bool IsActive
        {
            get; set;
        }
        public int CreatedBy
        {
            get; set;
        }
        public DateTime CreatedDate
        {
            get; set;
        }
        /// <summary>
        /// UpdatedBy and UpdatedDate are nullable while CreatedBy and CreatedDate are not, so a
        /// record with no update can leave both empty.
        /// </summary>
        public Nullable<int> UpdatedBy
        {
            get; set;
        }
        public Nullable<DateTime> UpdatedDate
        {
            get; set;
        }
        public Nullable<bool> IsImported
        {
            get; set;
        }
        public Nullable<int> PortfolioID
        {
            get; set;
        }


    }
}
