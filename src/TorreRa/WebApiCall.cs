/*
 * Sends GET and JSON POST requests to the web API through one HttpClient that every instance
 * shares. A failed request becomes a null response instead of an exception. The typed methods
 * build a relative URL, call DoApiCall and deserialize the body with Json.NET. They fall back to
 * an empty list or 0 when the response is null.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TorreRa.Models;

namespace TorreRa
{
    /// <summary>
    /// Client of the web API. Relative URLs are joined to the base address in the EDGE_API_URL
    /// environment variable (default http://127.0.0.1:5080/). A server that cannot be reached
    /// gives a null response.
    /// </summary>
    public class WebApiCall
    {
        /// <summary>
        /// The client is static, so every WebApiCall shares it, including the instances that other
        /// classes create for each call.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        private static string BaseUrl
        {
            // The variable is read on every request, so a change takes effect on the next call.
            // The relative URL is appended directly, so the base address needs a trailing slash.
            get { return Environment.GetEnvironmentVariable("EDGE_API_URL") ?? "http://127.0.0.1:5080/"; }
        }

        /// <summary>
        /// GET of the relative URL. Gives null when the server cannot be reached or answers with an
        /// error status.
        /// </summary>
        public async Task<HttpResponseMessage> DoApiCall(string relativeUrl, bool flag = false)
        {
            try
            {
                var response = await client.GetAsync(BaseUrl + relativeUrl);
                // Only the status is checked here; the body is left unread for the caller.
                return response.IsSuccessStatusCode ? response : null;
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                return null;
            }
        }

        /// <summary>
        /// POST of the body as JSON. Gives null as DoApiCall does.
        /// </summary>
        public async Task<HttpResponseMessage> DoApiCallPost(string relativeUrl, object body)
        {
            try
            {
                // The body is serialized with Json.NET and sent as UTF-8 text with the
                // application/json content type.
                var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(BaseUrl + relativeUrl, content);
                return response.IsSuccessStatusCode ? response : null;
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns 0 when there is no response.
        /// </summary>
        public async Task<int> GetLoginIDFromLoginName(string loginName)
        {
            int loginId = 0;
            // Uri.EscapeDataString throws on a null loginName, so a null name fails before any
            // request is sent.
            var responseMessage = await DoApiCall($"api/LoginIdApi?loginname={Uri.EscapeDataString(loginName)}", false);
            if (responseMessage != null)
            {
                var json = await responseMessage.Content.ReadAsStringAsync();
                // The body must be a bare JSON number; for example, a body of 42 gives 42.
                loginId = JsonConvert.DeserializeObject<int>(json);
            }

            return loginId;
        }

        public async Task<IList<usp_EDGE4_GetPortfolioMARSSummaryInfo_Result>> MarsSummaryWidgetCall(string portfolioId, string dateOfInterest, string siteList, int loginId, string siteRefNo)
        {
            var marsSummary = new List<usp_EDGE4_GetPortfolioMARSSummaryInfo_Result>();
            // Unlike the login name, these values go into the query unescaped.
            string relativeUrl = $"api/MarsSummaryWidgetApi?portfolioId={portfolioId}&dateOfInterest={dateOfInterest}&siteList={siteList}&loginId={loginId}&siteRefNo={siteRefNo}";
            var responseMessage = await DoApiCall(relativeUrl, false);
            if (responseMessage != null)
            {
                var json = await responseMessage.Content.ReadAsStringAsync();
                marsSummary = JsonConvert.DeserializeObject<List<usp_EDGE4_GetPortfolioMARSSummaryInfo_Result>>(json);
            }

            return marsSummary;
        }

        public async Task<IList<usp_EDGE4_getDeviceCategoriesForPortfolioPerformanceGraph_Result>> PortfolioGraphCategoryListCall(int LoginID, int LicenseID, int UtilityID, bool IsAllUtility, short portfolioId)
        {
            var categories = new List<usp_EDGE4_getDeviceCategoriesForPortfolioPerformanceGraph_Result>();
            // The bool is formatted into the query as True or False.
            string relativeUrl = $"api/PortfolioGraphApi?LoginID={LoginID}&LicenseID={LicenseID}&UtilityID={UtilityID}&IsAllUtility={IsAllUtility}&portfolioId={portfolioId}";
            var responseMessage = await DoApiCall(relativeUrl, false);
            if (responseMessage != null)
            {
                var json = await responseMessage.Content.ReadAsStringAsync();
                categories = JsonConvert.DeserializeObject<List<usp_EDGE4_getDeviceCategoriesForPortfolioPerformanceGraph_Result>>(json);
            }

            return categories;
        }

        public async Task<IList<usp_EDGE4_getAllUnitListForPortfolioCategory>> PortfolioGraphUnitsListCall(short portfolioId, int CategoryID)
        {
            var units = new List<usp_EDGE4_getAllUnitListForPortfolioCategory>();
            // This uses the same route as the category call, with different parameters: only
            // portfolioId and CategoryID.
            string relativeUrl = $"api/PortfolioGraphApi?portfolioId={portfolioId}&CategoryID={CategoryID}";
            var responseMessage = await DoApiCall(relativeUrl, false);
            if (responseMessage != null)
            {
                var json = await responseMessage.Content.ReadAsStringAsync();
                units = JsonConvert.DeserializeObject<List<usp_EDGE4_getAllUnitListForPortfolioCategory>>(json);
            }

            return units;
        }

        /// <summary>
        /// widgetIdList holds the 8 widget ids in slot order, 0 for an empty slot. Returns 0 when
        /// there is no response.
        /// </summary>
        public async Task<int> RearrangeAndInsertUpdateWidgetOrderForPortfolioAndSiteForUser(int portfolioId, string widgetIdList, string siteRefNo, int loginId)
        {
            int result = 0;
            // widgetIdList goes into the query as given, without escaping.
            string relativeUrl = $"api/WidgetOrderApi?portfolioId={portfolioId}&widgetIdList={widgetIdList}&siteRefNo={siteRefNo}&loginId={loginId}";
            var responseMessage = await DoApiCall(relativeUrl, false);
            if (responseMessage != null)
            {
                var json = await responseMessage.Content.ReadAsStringAsync();
                // A result of 0 can mean either that no response came back or that the server
                // itself replied 0.
                result = JsonConvert.DeserializeObject<int>(json);
            }

            return result;
        }
    }
}
