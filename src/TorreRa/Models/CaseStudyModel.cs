/*
 * Holds one flat row that pairs a single name, value and unit data field with case-study file
 * details, so a list of these rows repeats the file details on each row.
 */
namespace TorreRa.Models
{
    public class CaseStudyModel
    {
        public string DataFieldName { get; set; }
        public string DataFieldValue { get; set; }
        public string Unit { get; set; }
        public string caseStudyFileName { get; set; }
        public string siteName { get; set; }
        /// <summary>
        /// Copying a row copies only the reference to this array, not the bytes.
        /// </summary>
        public byte[] fileContent { get; set; }
        public int? HighestRank { get; set; }
        public int? UnitTypeId { get; set; }
        public string fileDisplayName { get; set; }
    }
}
