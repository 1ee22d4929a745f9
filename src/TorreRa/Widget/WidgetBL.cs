/*
 * Fetches a portfolio's or site's widget set-up for one user from the web API. It can fetch either
 * the list of widgets to display or the details of widget instances. Both methods send the same
 * portfolio id, site reference number and login id through one WebApiCall held by the instance.
 * Each replaces its empty default list only when a response arrives.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TorreRa.Models;

namespace TorreRa.Widget
{
    /// <summary>
    /// Widget set-up of a portfolio or site for a user. Both calls return an empty list when no
    /// response comes back.
    /// </summary>
    public class WidgetBL
    {
        /// <summary>
        /// Each WidgetBL keeps its own WebApiCall, but the HttpClient underneath is shared by all
        /// of them.
        /// </summary>
        WebApiCall objWebApi = new WebApiCall();

        public async Task<IList<usp_EDGE4_GetWidgetSetupListForSiteOrPortfolioForDisplay_Result>> GetWidgetSetUpList(short portfolioId, string siteRefNo, int loginId)
        {
            var widgets = new List<usp_EDGE4_GetWidgetSetupListForSiteOrPortfolioForDisplay_Result>();
            // siteRefNo is inserted unescaped. A null response, whether from an unreachable server
            // or an error status, leaves the list empty.
            string relativeUrl = $"api/WidgetSetupApi?portfolioId={portfolioId}&siteRefNo={siteRefNo}&loginId={loginId}";
            var responseMessage = await objWebApi.DoApiCall(relativeUrl, false);
            if (responseMessage != null)
            {
                var json = await responseMessage.Content.ReadAsStringAsync();
                // The body must be a JSON array, and its rows replace the empty default.
                widgets = JsonConvert.DeserializeObject<List<usp_EDGE4_GetWidgetSetupListForSiteOrPortfolioForDisplay_Result>>(json);
            }

            return widgets;
        }

        public async Task<IList<usp_EDGE4_WidgetLayoutGetMultipleInstances_Result>> GetWidgetInstanceDetails(short portfolioId, string siteRefNo, int loginId)
        {
            var instances = new List<usp_EDGE4_WidgetLayoutGetMultipleInstances_Result>();
            // The same query values as GetWidgetSetUpList, sent to the instance route.
            string relativeUrl = $"api/WidgetInstanceApi?portfolioId={portfolioId}&siteRefNo={siteRefNo}&loginId={loginId}";
            var responseMessage = await objWebApi.DoApiCall(relativeUrl, false);
            if (responseMessage != null)
            {
                var json = await responseMessage.Content.ReadAsStringAsync();
                // The deserialized rows replace the empty default only when a response arrived.
                instances = JsonConvert.DeserializeObject<List<usp_EDGE4_WidgetLayoutGetMultipleInstances_Result>>(json);
            }

            return instances;
        }
    }
}
