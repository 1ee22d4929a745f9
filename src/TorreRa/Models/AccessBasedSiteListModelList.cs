/*
 * Response wrapper mapped by Json.NET from keys of the same names: a message, a status string and
 * the list of accessible sites.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TorreRa.Models
{
    public partial class AccessBasedSiteListModelList
    {
		[JsonProperty(PropertyName = "Message")]
		public string Message { get; set; }

		[JsonProperty(PropertyName = "Status")]
		public string Status { get; set; }

		[JsonProperty(PropertyName = "UserSiteList")]
        public List<AccessBasedSiteListModel> UserSiteList { get; set; }
    }
}
