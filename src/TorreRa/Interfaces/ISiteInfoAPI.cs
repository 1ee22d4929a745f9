/*
 * Async contract returning the web menu links for a portfolio, site and login.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorreRa.Models;

namespace TorreRa.Interfaces
{
    public interface ISiteInfoAPI
	{
		Task<List<MenuLinkToWebApplicationModel>> GetWebMenuLinks(int portfolioID, string siteRefNo, int loginId);
	}
}
