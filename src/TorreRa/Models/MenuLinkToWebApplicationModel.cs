/*
 * One web menu link: id, option text, URL and app id, mapped from matching JSON keys. PortfolioID
 * is a string here, unlike the int used in other models.
 */
using Newtonsoft.Json;

namespace TorreRa.Models
{
	public partial class MenuLinkToWebApplicationModel
	{
		[JsonProperty(PropertyName = "ID")]
		public int ID { get; set; }
		[JsonProperty(PropertyName = "MenuOptions")]
		public string MenuOptions { get; set; }
		[JsonProperty(PropertyName = "PortfolioID")]
		public string PortfolioID { get; set; }
		[JsonProperty(PropertyName = "URLLink")]
		public string URLLink { get; set; }
		[JsonProperty(PropertyName = "APIAppID")]
		public int APIAppID { get; set; }
		public string t { get; set; }
	}
}
