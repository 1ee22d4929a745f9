/*
 * Fetches eco-savings records for a portfolio, site, login and period type from the web API and
 * deserializes the JSON body into a list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorreRa.Interfaces;
using TorreRa.Models;
using Newtonsoft.Json;

namespace TorreRa.Storage
{
    public class EcoSavingsAPI :IEcoSavingsAPI
    {
        private IStorageAPI ApiStorage;
        
        public EcoSavingsAPI(IStorageAPI apiStorage)
        {
            ApiStorage = apiStorage;
        }
        public async Task<List<EcoSavingsModel>> GetEcoSavings(int portfolioId,string siteRefNo, int loginId, int periodType)
        {
            // This empty list is returned unchanged when DoApiCall gives null. Otherwise the
            // result is whatever the JSON deserializes to.
            var ecoSavings = new List<EcoSavingsModel>();
            string relativeUrl = $"api/EcoSavings?portfolioId={portfolioId}&siteRefNo={siteRefNo}&loginId={loginId}&periodType={periodType}";
            var apiCall = new WebApiCall();
            var responseMessage = await apiCall.DoApiCall(relativeUrl, false);
            if (responseMessage != null)
            {
                var json = await responseMessage.Content.ReadAsStringAsync();
                ecoSavings = JsonConvert.DeserializeObject<List<EcoSavingsModel>>(json);
            }

            return ecoSavings;
        }
    }
}
