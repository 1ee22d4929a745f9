using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TorreRa.Models;

namespace TorreRa.CommonBL
{
    /// <summary>
    /// Helpers shared by several widgets: value encoding for web links, the semicircle colours and
    /// the site lists behind a donut chart or a weather station.
    /// </summary>
    public class CommonBL
    {
        /// <summary>
        /// Colours of the semicircle categories, in order.
        /// </summary>
        public static IList<string> SemiCircleColorList { get; } = new List<string>
        {
            "#8DC63F", "#00A6D6", "#F7941D", "#9E5FA8", "#EE3D42", "#FFCB05",
            "#2E8B57", "#4682B4", "#D2691E", "#6A5ACD", "#C71585", "#808000"
        };

        /// <summary>
        /// Base64 of the UTF-8 bytes; null gives "".
        /// </summary>
        public static string Encode(string value)
        {
            return value == null ? "" : Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        }

        /// <summary>
        /// Site reference numbers of the donut chart setup; an empty list when there is no response.
        /// </summary>
        public async Task<List<string>> GetSitesAsPerDonutChartId(int donutChartSetupId)
        {
            var sites = new List<usp_EDGE4_getAllSitesForPortfolioDonutChartSetup_Result>();
            string relativeUrl = $"api/DonutChartSitesApi?donutChartSetupId={donutChartSetupId}";
            var apiCall = new WebApiCall();
            var responseMessage = await apiCall.DoApiCall(relativeUrl, false);
            if (responseMessage != null)
            {
                var json = await responseMessage.Content.ReadAsStringAsync();
                sites = JsonConvert.DeserializeObject<List<usp_EDGE4_getAllSitesForPortfolioDonutChartSetup_Result>>(json);
            }

            return sites.Select(p => p.SiteRefNo).ToList();
        }

        /// <summary>
        /// Site reference numbers served by the weather station; an empty list when there is no
        /// response.
        /// </summary>
        public async Task<IList<string>> GetSitesBasedonWeatherStationId(int stationNumber, int portfolioId, int loginId)
        {
            var sites = new List<string>();
            string relativeUrl = $"api/WeatherStationSitesApi?stationNumber={stationNumber}&portfolioId={portfolioId}&loginId={loginId}";
            var apiCall = new WebApiCall();
            var responseMessage = await apiCall.DoApiCall(relativeUrl, false);
            if (responseMessage != null)
            {
                var json = await responseMessage.Content.ReadAsStringAsync();
                sites = JsonConvert.DeserializeObject<List<string>>(json);
            }

            return sites;
        }
    }
}
