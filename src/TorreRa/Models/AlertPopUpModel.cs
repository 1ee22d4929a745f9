/*
 * Groups the text, graph address, comment history, suggested threshold and flags for one alert
 * pop-up.
 */
using System.Collections.Generic;

namespace TorreRa.Models
{
    public class AlertPopUpModel
    {
        public string AlertID { get; set; }
        public string AlertSetupName { get; set; }
        public string AlertDescription { get; set; }
        public string GraphURL { get; set; }
        /// <summary>
        /// Starts as null, not as an empty list, so a reader must handle null before enumerating.
        /// </summary>
        public IList<CommentsHistoryModel> commentsHistory { get; set; }
        public string Comments { get; set; }
        public string SiteName { get; set; }
        /// <summary>
        /// A decimal, unlike the double thresholds in AlertThreshold, so copying a value from there
        /// needs an explicit conversion.
        /// </summary>
        public decimal SuggestedTemporaryThreshold { get; set; }
        public bool IsAcknowledged { get; set; }
        public bool IsUpdateTHAccess { get; set; }
        public bool IsAcknowledgeAccess { get; set; }
        public string Unit { get; set; }
    }

}
