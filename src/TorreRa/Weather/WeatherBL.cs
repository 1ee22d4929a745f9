using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TorreRa.Models;

namespace TorreRa.Weather
{
    /// <summary>
    /// Weather readings per station and parameter, and their shape for the weather widget.
    /// </summary>
    public class WeatherBL
    {
        WebApiCall objWebApi = new WebApiCall();

        /// <summary>
        /// donutChartSetupId 0 means all stations of the portfolio or site. Returns an empty list
        /// when no response comes back.
        /// </summary>
        public async Task<IList<WeatherWidgetModel>> WeatherWidgetCall(int donutChartSetupId, string portfolioId, string dateOfInterest, int loginId, string siteRefNo)
        {
            var weather = new List<WeatherWidgetModel>();
            string relativeUrl = $"api/WeatherWidgetApi?donutChartSetupId={donutChartSetupId}&portfolioId={portfolioId}&dateOfInterest={dateOfInterest}&loginId={loginId}&siteRefNo={siteRefNo}";
            var responseMessage = await objWebApi.DoApiCall(relativeUrl, false);
            if (responseMessage != null)
            {
                var json = await responseMessage.Content.ReadAsStringAsync();
                weather = JsonConvert.DeserializeObject<List<WeatherWidgetModel>>(json);
            }

            return weather;
        }

        /// <summary>
        /// The station numbered stationNumber (the first station when it is "" or not in the data)
        /// fills the top grid: row 0 holds the two period captions, then one row per parameter.
        /// Every other station becomes one card with its first parameter.
        /// </summary>
        public WeatherDisplayModel ConvertToWeatherWidgetObject(IList<WeatherWidgetModel> data, string stationNumber)
        {
            var stations = data.GroupBy(p => p.WeatherStationNumber.Trim()).ToList();
            var selected = stations.FirstOrDefault(g => g.Key == stationNumber.Trim()) ?? stations.First();
            var topGrid = new List<WeatherDisplayTopGridListModel>
            {
                new WeatherDisplayTopGridListModel { ParameterName = "", RefValue = selected.First().RefPeriodTime, CurrentValue = selected.First().CurrentTime }
            };
            topGrid.AddRange(selected.Select(p => new WeatherDisplayTopGridListModel { ParameterName = Label(p), RefValue = p.RefPeriodData, CurrentValue = p.CurrentPeriodData }));

            return new WeatherDisplayModel
            {
                StationName = selected.First().stationName,
                WeatherStationNumber = selected.Key,
                topGridModel = topGrid,
                scrollListModel = stations.Where(g => g != selected).Select(g => g.First()).Select(p => new OtherStationsModel
                {
                    StationName = p.stationName,
                    WeatherStationNumber = p.WeatherStationNumber.Trim(),
                    Heading1 = p.RefPeriodTime,
                    Heading2 = p.CurrentTime,
                    ParameterName = Label(p),
                    RefValue = p.RefPeriodData,
                    CurrentValue = p.CurrentPeriodData
                }).ToList()
            };
        }

        private static string Label(WeatherWidgetModel row)
        {
            return string.IsNullOrEmpty(row.Unit) ? row.ParameterName : $"{row.ParameterName} ({row.Unit})";
        }
    }
}
