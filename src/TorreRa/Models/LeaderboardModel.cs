/*
 * Pairs a numeric site row with a display row whose Rank and Value are strings. Ranking and number
 * formatting must therefore be settled before a display row is filled.
 */
using System.Collections.Generic;

namespace TorreRa.Models
{
    public class LeaderboardDisplayModel
    {
        public IList<SiteDataDisplayModel> SiteData { get; set; }
        public bool isDataAvailable { get; set; }
    }
    public class SiteDataModel
    {
        public string SiteRefNum { get; set; }

        public string SiteName { get; set; }

        /// <summary>
        /// A double here but a string in SiteDataDisplayModel.
        /// </summary>
        public double Value { get; set; }

    }

    public class SiteDataDisplayModel
    {
        public string Rank { get; set; }
        public string SiteRefNum { get; set; }

        public string SiteName { get; set; }

        public string Value { get; set; }

    }
}
