using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorreRa.Models;
using Newtonsoft.Json;

namespace TorreRa.Mars
{
    public class MarsAPI
    {
        /// <summary>
        /// One WebApiCall instance is created per MarsAPI object and reused by every call made on
        /// that object.
        /// </summary>
        WebApiCall objWebApi = new WebApiCall();

        /// <summary>
        /// Method to get the Mars Info for Report Tab
        /// </summary>
        /// <returns></returns>
        public async Task<IList<MARSSiteInfoModel>> MarsSummarySiteInfoCall(string dateOfInterest, int loginId, string siterefno)
        {
            // The request is for the first day of the month of dateOfInterest. For example,
            // 2024-03-17 sends periodMonth 2024-03-01.
            dateOfInterest = Convert.ToDateTime(dateOfInterest).ToString("yyyy-MM-01");
            // The siterefno value is placed into the query string without encoding.
            string url = string.Format("api/MarssummaryInfoApi?periodMonth={0}&loginId={1}&siterefno={2}", dateOfInterest, loginId, siterefno);

            //returns http response for the url
            var result = await objWebApi.DoApiCall(url, false);

            // if result is not null
            if(result != null)
            {
                // The body is read whatever the HTTP status code is. An error response still
                // reaches the deserializer below.
                var json = await result.Content.ReadAsStringAsync();

                // A JSON body of "null" deserializes to null. A body that is not a JSON array
                // throws a JsonSerializationException, which propagates to the caller.
                return JsonConvert.DeserializeObject<IList<MARSSiteInfoModel>>(json);
            }
            return null; 
        }
    }
}
