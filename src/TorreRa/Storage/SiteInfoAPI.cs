/*
 * Fetches the web-application menu links for a portfolio, site and login from the SiteInfoApi
 * endpoint.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorreRa.Interfaces;
using TorreRa.Models;
using Newtonsoft.Json;

namespace TorreRa.Storage
{
    public class SiteInfoAPI : ISiteInfoAPI
    {
        public SiteInfoAPI()
        {
        }

        public async Task<List<MenuLinkToWebApplicationModel>> GetWebMenuLinks(int portfolioID, string siteRefNo,int loginId)
        {
            // The empty list is returned when DoApiCall gives null. HomeViewModel merges the
            // result into its own cache.
            var menuLinks = new List<MenuLinkToWebApplicationModel>();
            string relativeUrl = $"api/SiteInfoApi?portfolioId={portfolioID}&siteRefNo={siteRefNo}&loginId={loginId}";
            var apiCall = new WebApiCall();
            var responseMessage = await apiCall.DoApiCall(relativeUrl, false);
            if (responseMessage != null)
            {
                var json = await responseMessage.Content.ReadAsStringAsync();
                menuLinks = JsonConvert.DeserializeObject<List<MenuLinkToWebApplicationModel>>(json);
            }

            return menuLinks;
        }
    }
}
