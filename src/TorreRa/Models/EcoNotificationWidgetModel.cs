/*
 * Defines one alert row, a per-site count row and a wrapper that holds a list of each. The alert
 * row repeats many fields of EDGENotificationAlertModel using framework type names such as Int64
 * and Boolean. It adds a suggested threshold, three nullable access flags and its own BizID.
 */
using System;
using System.Collections.Generic;

namespace TorreRa.Models
{
    public partial class EcoAlertsDataModel
    {

        public Int64 AlertID { get; set; }
        public Int32 SetupID { get; set; }
        public String AlertName { get; set; }
        /// <summary>
        /// A nullable Decimal, while Threshold is a plain Double, so comparing them needs a null
        /// check and an explicit conversion.
        /// </summary>
        public Decimal? AlertValue { get; set; }
        public Double Threshold { get; set; }
        public String AlertEmailMessage { get; set; }
        public String SiteRefNo { get; set; }
        public String SiteName { get; set; }
        public DateTime AlertDate { get; set; }
        public DateTime GenerateDate { get; set; }
        public DateTime ReceivedDate { get; set; }
        public Int32? AcknowledgedBy { get; set; }

        public String AcknowledgedByName { get; set; }
        public DateTime? AcknowledgedDate { get; set; }
        public String AcknowledgeComment { get; set; }
        public String SetupName { get; set; }
        public String UnitName { get; set; }
        public String PortfolioName { get; set; }
        public Boolean IsAcknowledged { get; set; }

        public decimal? SuggestedTemporaryThreshold { get; set; }

        /// <summary>
        /// A plain bool independent of IsAcknowledged; nothing here forces it to false when
        /// IsAcknowledged is false.
        /// </summary>
        public Boolean IsAcknowledgedWithoutCommnet { get; set; }
        public Int32 sourceId { get; set; }

        /// <summary>
        /// The access flags are nullable, so code testing them must decide whether no value counts
        /// as granted or denied.
        /// </summary>
        public Boolean? IsUpdateTHAccess { get; set; }

        public Boolean? IsAcknowledgeAccess { get; set; }

        public Boolean? IsSelfLearningAccess { get; set; }
        public Int32 BizID { get; set; }
     
    }
    public class SitesWiseDataModel
    {
        public string SiteRefNo { get; set; }

        public string SiteName { get; set; }

        /// <summary>
        /// A stored count with no link to the SiteAlerts list, so it is not recomputed when that
        /// list changes.
        /// </summary>
        public int AlertsCount { get; set; }
    }

    public class EcoAlertsWidgetDataModel
    {
        public IList<SitesWiseDataModel> PortfolioAlertsList { get; set; }
        public IList<EcoAlertsDataModel> SiteAlerts { get; set; }
    }
}
