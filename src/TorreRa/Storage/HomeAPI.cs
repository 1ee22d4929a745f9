/*
 * Calls two web API endpoints: a GET for the sites a login can access within a portfolio, and a
 * POST that records login details. Both read the response body as JSON, but they return different
 * values when no response comes back.
 */
using System.Threading.Tasks;
using TorreRa.Interfaces;
using TorreRa.Models;
using Newtonsoft.Json;

namespace TorreRa.Storage
{
    public class HomeAPI : IHomeAPI
    {
        IStorageAPI ApiStorage;

        public HomeAPI(IStorageAPI apiStorage)
        {
            ApiStorage = apiStorage;
        }

        /// <summary>
        /// The initial empty list is always replaced: a null response yields null rather than an
        /// empty list, so callers must check for null.
        /// </summary>
        public async Task<AccessBasedSiteListModelList> LoadSites(string LoginName, string portfolioId)
        {
            var SitesList = new AccessBasedSiteListModelList();
            var relativeUrl = string.Format("api/PortfolioSiteApi_M_1_0?loginname={0}&portfolioid={1}", LoginName, portfolioId);
            var webApiCall = new WebApiCall();
            var apiResult = await webApiCall.DoApiCall(relativeUrl);

            if (apiResult != null)
            {
                var responseString = await apiResult.Content.ReadAsStringAsync();
                SitesList = JsonConvert.DeserializeObject<AccessBasedSiteListModelList>(responseString);
            }
            else
            {
                SitesList = null;
            }

            return SitesList;
        }

        /// <summary>
        /// Posts the model through DoApiCallPost and returns the int in the reply. It returns 0
        /// when there is no response or when the catch swallows an exception.
        /// </summary>
        public async Task<int> SaveUserLoginDetails(UserLoginDetailsModel userDetails)
        {
            int returnMessage = 0;

            try
            {
                var relativeUrl = "api/LoginApi";
                var webApiCall = new WebApiCall();
                var apiResult = await webApiCall.DoApiCallPost(relativeUrl, userDetails);

                if (apiResult != null)
                {
                    var Details = await apiResult.Content.ReadAsStringAsync();
                    returnMessage = JsonConvert.DeserializeObject<int>(Details);
                }
            }
            catch (System.Exception)
            {
            }
            return returnMessage;
        }
    }
}
