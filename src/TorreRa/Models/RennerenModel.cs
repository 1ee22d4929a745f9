/*
 * Holds alert counts with acknowledged and non-acknowledged percentages as doubles, plus a
 * type-count pair with both members as strings.
 */
namespace TorreRa.Models
{
    public partial class RennerenSummaryModel
    {
        public int TotalAlerts { get; set; }
        public int TotalNonAcknowledgeAlerts { get; set; }
        public int TotalAcknowledgeAlerts { get; set; }
        /// <summary>
        /// The percentages are separate fields, not computed from the counts, so they keep their
        /// set values even when the counts change.
        /// </summary>
        public double AcknowledgeAlertsPercentage { get; set; }
        public double NonAcknowledgeAlertsPercentage { get; set; }

        
    }

    public class RennerenSummaryChartModel
    {
        public string Type { get; set; }

        public string Count { get; set; }
    }
}
