/*
 * Fetches a site's or portfolio's average rating from the web API, and turns a numeric rating into
 * per-star fill fractions for display.
 */
using System;

using System.Threading.Tasks;
using TorreRa.Models;
using Newtonsoft.Json;
namespace TorreRa.AveragePortfolioRating
{
    public class AveragePortfolioRatingBL
    {
        WebApiCall objWebApi = new WebApiCall();
        public async Task<AvgPortfolioRating> AverageNabersRatingWidgetCall(int portfolioId, string dateOfinterest, string siterefno)
        {
            AvgPortfolioRating rating;
            string apiUrl = "api/PortfolioRatingApi" + "?portfolioId=" + portfolioId + "&dateOfinterest=" + dateOfinterest + "&siteRefno=" + siterefno;
            // A null response from DoApiCall produces a null rating rather than an exception, so
            // callers must check for null.
            var result = await objWebApi.DoApiCall(apiUrl, false);
            if (result != null)
            {
                var resulttxt = await result.Content.ReadAsStringAsync();
                rating = JsonConvert.DeserializeObject<AvgPortfolioRating>(resulttxt);
            }
            else
            {
                rating = null;
            }
            return rating;
        }
        /// <summary>
        /// Trace for rating 3.5 with highestRating 5: slots 0 to 2 get 1, slot 3 gets 0.5, and the
        /// rest stay 0. For a whole rating such as 3, the loop stops at slot 3 and leaves it at 0.
        /// Any highestRating other than 5 gets six slots.
        /// </summary>
        public decimal[] BuildStarArray(decimal rating, int highestRating)
        {
            decimal[] StarsArrray;
            if (highestRating == 5)
                StarsArrray = new decimal[5];
            else
                StarsArrray = new decimal[6];
            for (int i = 0; i < highestRating; i++)
            {
                if (i < Math.Floor(rating))
                    StarsArrray[i] = 1;
                else if (i == rating)
                    break;
                else
                {
                    StarsArrray[i] = rating - i;
                    break;
                }
            }
            return StarsArrray;
        }
    }
}
