/*
 * Composes a display model from a top grid and a list of other case studies. The top grid holds a
 * site, a title, a list of strings and a file given as a name plus raw bytes, and each other case
 * study carries an optional integer Rank.
 */
using System.Collections.Generic;

namespace TorreRa.Models
{
    public class CaseStudyDisplayModel
    {
        public CaseStudyTopGridDisplayModel topGridModel { get; set; }
        public IList<OtherCaseStudiesModel> scrollListModel { get; set; }

    }


    public class CaseStudyTopGridDisplayModel
    {
        public string siteName { get; set; }
        public string caseStudyTitle { get; set; }
        public IList<string> DataList { get; set; }
        public string filename { get; set; }
        /// <summary>
        /// The whole file sits in memory as a byte array and is null until it is set.
        /// </summary>
        public byte[] fileContent { get; set; }
    }


    public class OtherCaseStudiesModel
    {
        public string SiteName { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Nullable, so an entry can carry no rank.
        /// </summary>
        public int? Rank { get; set; }
    }
}
