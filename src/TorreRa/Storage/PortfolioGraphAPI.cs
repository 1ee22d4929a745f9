/*
 * Wraps four GET calls to the web API, two for portfolio graph rows and two for semicircle data.
 * Each method interpolates its arguments into a relative URL, sends it through a new WebApiCall
 * and deserializes the JSON body with Newtonsoft.Json. Each method starts from an empty list or a
 * default model and returns it unchanged when DoApiCall gives null. The class holds no state, so
 * the calls are independent of each other.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorreRa.Interfaces;
using TorreRa.Models;
using Newtonsoft.Json;

namespace TorreRa.Storage
{
    public class PortfolioGraphAPI : IPortfolioGraphAPI
    {
        /// <summary>
        /// Calls the M_2_0 endpoint. GetRennerenSitesForPortfolioGraph sends the same parameters to
        /// M_1_0. Both return an empty list when there is no response.
        /// </summary>
        public async Task<List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result>> GetSitesForPortfolioGraph(int PortfolioId, string CurrentPeriod, string loginname, string UnitId, int CategoryID)
        {
            var sites = new List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result>();
            // The arguments are inserted into the query as given, with no encoding. This URL has a
            // slash before the query string.
            string relativeUrl = $"api/PortfolioPerformanceGraphApi_M_2_0/?portfolioid={PortfolioId}&CurrentPeriod={CurrentPeriod}&loginname={loginname}&UnitId={UnitId}&CategoryId={CategoryID}";
            var apiCall = new WebApiCall();
            var responseMessage = await apiCall.DoApiCall(relativeUrl, false);
            if (responseMessage != null)
            {
                var json = await responseMessage.Content.ReadAsStringAsync();
                sites = JsonConvert.DeserializeObject<List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result>>(json);
            }

            return sites;
        }
        public async Task<List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result>> GetRennerenSitesForPortfolioGraph(int PortfolioId, string CurrentPeriod, string loginname, string UnitId, int CategoryID)
        {
            var sites = new List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result>();
            // The only differences from the M_2_0 call are the endpoint name and that there is no
            // slash before the query.
            string relativeUrl = $"api/PortfolioPerformanceGraphApi_M_1_0?portfolioid={PortfolioId}&CurrentPeriod={CurrentPeriod}&loginname={loginname}&UnitId={UnitId}&CategoryId={CategoryID}";
            var apiCall = new WebApiCall();
            var responseMessage = await apiCall.DoApiCall(relativeUrl, false);
            if (responseMessage != null)
            {
                var json = await responseMessage.Content.ReadAsStringAsync();
                sites = JsonConvert.DeserializeObject<List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result>>(json);
            }

            return sites;
        }

        /// <summary>
        /// Calls the same PortfolioSemiCircleApi endpoint as the Renneren variant, but with a date1
        /// parameter and no loginId. Returns a default model when there is no response.
        /// </summary>
        public async Task<PortfolioSemiCircleModel> GetPortfolioSemiCircleGetData(string dateOfInterest, int portfolioId)
        {
            var portfolioSemiCircleModel = new PortfolioSemiCircleModel();
            string relativeUrl = $"api/PortfolioSemiCircleApi?date1={dateOfInterest}&portfolioId={portfolioId}";
            var apiCall = new WebApiCall();
            var responseMessage = await apiCall.DoApiCall(relativeUrl, false);
            if (responseMessage != null)
            {
                var json = await responseMessage.Content.ReadAsStringAsync();
                // The deserialized model replaces the default one. The caller gets the default
                // model only when there is no response.
                portfolioSemiCircleModel = JsonConvert.DeserializeObject<PortfolioSemiCircleModel>(json);
            }

            return portfolioSemiCircleModel;
        }

        /// <summary>
        /// The parameter order is reversed from the date1 variant: portfolioId comes first and the
        /// date comes last, sent under the DateOfInterest key. Callers passing positional arguments
        /// must follow this order.
        /// </summary>
        public async Task<PortfolioSemiCircleModel> GetRennerenPortfolioSemiCircleGetData( int portfolioId,int loginId, string DateOfInterest)
        {
            var heliosportfolioSemiCircleModel = new PortfolioSemiCircleModel();
            string relativeUrl = $"api/PortfolioSemiCircleApi?portfolioId={portfolioId}&loginId={loginId}&DateOfInterest={DateOfInterest}";
            var apiCall = new WebApiCall();
            var responseMessage = await apiCall.DoApiCall(relativeUrl, false);
            if (responseMessage != null)
            {
                var json = await responseMessage.Content.ReadAsStringAsync();
                heliosportfolioSemiCircleModel = JsonConvert.DeserializeObject<PortfolioSemiCircleModel>(json);
            }
            return heliosportfolioSemiCircleModel;
        }
        /// <summary>
        /// StorageAPI creates this client through this parameterless constructor, so it holds no
        /// reference back to storage.
        /// </summary>
        public PortfolioGraphAPI()
        {

        }
    }
}
