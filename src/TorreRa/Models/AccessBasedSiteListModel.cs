/*
 * One site a user can access, with portfolio and site identifiers, names, address parts, access
 * status, display unit and a ShowMap flag. The postcode is an int, so it holds only numeric
 * values.
 */
namespace TorreRa.Models
{
	public partial class AccessBasedSiteListModel
	{
		public int PortfolioID { get; set; }
		public string siteRefNo { get; set; }
		public string PortfolioLongName { get; set; }
		public string siteLongName { get; set; }
		public string Address1 { get; set; }
		public string Town { get; set; }
		public string Country { get; set; }
		public int postcode { get; set; }
		public string AccessStatus { get; set; }
		public string UnitShortDisplayName { get; set; }
		public string LatName { get; set; }

		public bool ShowMap { get; set; }

	}
}
