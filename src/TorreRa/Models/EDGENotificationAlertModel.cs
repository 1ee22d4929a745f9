/*
 * Holds one alert notification as a flat set of read-write properties: values, the dates it passed
 * through, acknowledgement and MARS attachment state, templates and rendered messages, related
 * names, and notification counters. There is no logic, fields that may be absent are Nullable<T>,
 * and the rest start at C# defaults. AlertID is 64-bit while SetupID and SourceID are 32-bit int,
 * so narrowing an AlertID to int can overflow.
 */
using System;

namespace TorreRa.Models
{
    public partial class EDGENotificationAlertModel
    {

        public Int64 AlertID
        {
            get; set;
        }

        public int SetupID
        {
            get; set;

        }
        public string AlertName
        {
            get; set;

        }
        /// <summary>
        /// AlertValue is a nullable decimal and AlertValueEx a plain double; they are independent,
        /// and moving a value between them needs a null check and an explicit cast.
        /// </summary>
        public Nullable<decimal> AlertValue
        {
            get; set;
        }
        public double AlertValueEx
        {
            get; set;
        }
        public double Threshold
        {
            get; set;
        }
        public string AlertSubject
        {
            get; set;
        }
        public string AlertEmailMessage
        {
            get; set;
        }
        public string SiteRefNo
        {
            get; set;
        }
        public string AlertSMSMessage
        {
            get; set;
        }
        /// <summary>
        /// AlertDate, GenerateDate and ReceivedDate are not nullable, so an unassigned one reads as
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime AlertDate
        {
            get; set;
        }
        public DateTime GenerateDate
        {
            get; set;
        }
        public DateTime ReceivedDate
        {
            get; set;
        }
        /// <summary>
        /// The attachment flag is a plain bool while its by-whom and date fields are nullable;
        /// nothing here keeps them in step, so the flag can be true with AttachedToMARSDate null.
        /// </summary>
        public bool IsAttachedToMARS
        {
            get; set;
        }
        /// <summary>
        /// The numeric ID and the name in AttachedToMARSByName are set independently, so they are
        /// not checked against each other.
        /// </summary>
        public Nullable<int> AttachedToMARSBy
        {
            get; set;
        }
        public string AttachedToMARSByName
        {
            get; set;
        }
        public Nullable<DateTime> AttachedToMARSDate
        {
            get; set;
        }
        /// <summary>
        /// IsAcknowledged and its AcknowledgedBy, name, date and comment follow the same pattern,
        /// with no link enforced between them.
        /// </summary>
        public bool IsAcknowledged
        {
            get; set;
        }
        public Nullable<int> AcknowledgedBy
        {
            get; set;
        }
        public string AcknowledgedByName
        {
            get; set;
        }
        public Nullable<DateTime> AcknowledgedDate
        {
            get; set;
        }
        public string AcknowledgeComment
        {
            get; set;
        }
        public string MARSCategoryName
        {
            get; set;
        }
        public string MARSSubCategoryName
        {
            get; set;
        }
        public string MARSReferenceDevices
        {
            get; set;
        }
        public Nullable<int> MARSItemID
        {
            get; set;
        }
        public bool IsDirectAttachToMARS
        {
            get; set;
        }
        public string EmailContentTemplate
        {
            get; set;
        }
        /// <summary>
        /// Nullable, so besides true and false there is a third state with no value.
        /// </summary>
        public Nullable<bool> EmailContentIsHTML
        {
            get; set;
        }
        public string SMSContentTemplate
        {
            get; set;
        }
        public string SubjectTemplate
        {
            get; set;
        }
        public string SetupName
        {
            get; set;
        }
        public string UnitName
        {
            get; set;
        }
        public string SiteName
        {
            get; set;
        }
        public string PortfolioName
        {
            get; set;
        }
        /// <summary>
        /// An int here, whereas AlarmGetSetupModel.SourceID is a string, so passing values between
        /// the two needs conversion.
        /// </summary>
        public int SourceID
        {
            get; set;
        }
        public string SourceName
        {
            get; set;
        }
        public string ConsumptionGraphDeviceParameters
        {
            get; set;
        }
        public string GraphTypeName
        {
            get; set;
        }
        /// <summary>
        /// The five notification counters are nullable ints, and C# lifted addition yields null if
        /// any operand is null, so a sum needs a fallback such as GetValueOrDefault.
        /// </summary>
        public Nullable<int> NotificationFinishedCount
        {
            get; set;
        }
        public Nullable<int> NotificationFailedCount
        {
            get; set;
        }
        public Nullable<int> NotificationSuccessfulCount
        {
            get; set;
        }
        public Nullable<int> NotificationProcessingCount
        {
            get; set;
        }
        public Nullable<int> NotificationCount
        {
            get; set;
        }
        public string NotificationStatus
        {
            get; set;
        }
        /// <summary>
        /// ShowSend and IsOutdated are ints rather than bools, so the type allows values other than
        /// 0 and 1.
        /// </summary>
        public int ShowSend
        {
            get; set;
        }
        public int IsOutdated
        {
            get; set;
        }
        public Nullable<int> offset
        {
            get; set;
        }
        public string Parameters
        {
            get; set;
        }
        public Nullable<DateTime> ReferenceDate
        {
            get; set;
        }

        public int BizID
        {
            get; set;
        }

        /// <summary>
        /// MARSCategory, MARSSubCategory and MARSSubSubCategory are nullable IDs kept apart from
        /// the name strings; nothing here links an ID to its name.
        /// </summary>
        public Nullable<int> MARSSubCategory
        {
            get; set;
        }

        public Nullable<int> MARSCategory
        {
            get; set;
        }

        public Nullable<int> MARSSubSubCategory
        {
            get; set;
        }

        /// <summary>
        /// A non-nullable int here, while AlarmGetSetupModel.PortfolioID is Nullable&lt;int&gt;, so
        /// copying across needs a fallback for null.
        /// </summary>
        public int portfolioId
        {
            get; set;
        }

        /// <summary>
        /// A nullable int rather than a bool, so the type does not fix its values to two.
        /// </summary>
        public Nullable<int> IsMARS
        {
            get; set;
        }
    }
}
