/*
 * Fetches a site's schedule and zone settings and its KPI data field settings from the web API as
 * lists of SchedulesValueModel. Both methods send the same portfolio id, site reference number and
 * login id, and differ only in the route. Each starts from an empty list and replaces it only when
 * a response arrives.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorreRa.Interfaces;
using TorreRa.Models;
using Newtonsoft.Json;

namespace TorreRa.Storage
{
    public class SettingsAPI : ISettingsAPI
    {
        /// <summary>
        /// Schedule and zone rows. Returns an empty list when no response comes back.
        /// </summary>
        public async Task<List<SchedulesValueModel>> GetSettings(int portfolioID, string siteRefNo, int loginId)
        {
            var settings = new List<SchedulesValueModel>();
            // The three values are put into the query as given; siteRefNo is not escaped here.
            string relativeUrl = $"api/SettingsApi?portfolioId={portfolioID}&siteRefNo={siteRefNo}&loginId={loginId}";
            var apiCall = new WebApiCall();
            // DoApiCall returns null both when the server can't be reached and when it answers
            // with an error status, so both cases leave the empty list in place.
            var responseMessage = await apiCall.DoApiCall(relativeUrl, false);
            if (responseMessage != null)
            {
                var json = await responseMessage.Content.ReadAsStringAsync();
                // The body must be a JSON array of rows, and the deserialized list replaces the
                // empty default rather than being added to it.
                settings = JsonConvert.DeserializeObject<List<SchedulesValueModel>>(json);
            }

            return settings;
        }

        /// <summary>
        /// KPI data field rows. Returns an empty list when no response comes back.
        /// </summary>
        public async Task<List<SchedulesValueModel>> GetKPISettings(int portfolioID, string siteRefNo, int loginId)
        {
            var kpiSettings = new List<SchedulesValueModel>();
            // The same query as GetSettings, sent to the KPI route.
            string relativeUrl = $"api/KPISettingsApi?portfolioId={portfolioID}&siteRefNo={siteRefNo}&loginId={loginId}";
            var apiCall = new WebApiCall();
            var responseMessage = await apiCall.DoApiCall(relativeUrl, false);
            if (responseMessage != null)
            {
                var json = await responseMessage.Content.ReadAsStringAsync();
                kpiSettings = JsonConvert.DeserializeObject<List<SchedulesValueModel>>(json);
            }

            return kpiSettings;
        }
    }
}
