/*
 * Forwards portfolio graph and semicircle requests to the portfolio graph API of a storage object
 * that the view model creates itself. The only decision made here is whether to use the Renneren
 * call or the standard one. Each method returns the storage call's task without awaiting it or
 * reshaping its data.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorreRa.Models;
using TorreRa.Storage;

namespace TorreRa.ViewModels
{
    /// <summary>
    /// Portfolio graph and semicircle data. isRenneren picks the Renneren variant of each call.
    /// </summary>
    public class PortfolioViewModel
    {
        private Interfaces.IStorageAPI apiStorage;

        public PortfolioViewModel()
        {
            // No storage object can be passed in; every view model builds its own StorageAPI.
            apiStorage = new StorageAPI();
        }

        public Task<List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result>> GetSitesForPortfolioGraph(int portfolioId, string dateOfInterest, string loginName, string unitId, int categoryId, bool isRenneren)
        {
            if (isRenneren)
            {
                return apiStorage.PortfolioGraphAPI.GetRennerenSitesForPortfolioGraph(portfolioId, dateOfInterest, loginName, unitId, categoryId);
            }
            return apiStorage.PortfolioGraphAPI.GetSitesForPortfolioGraph(portfolioId, dateOfInterest, loginName, unitId, categoryId);
        }

        /// <summary>
        /// loginId is only used in the Renneren branch.
        /// </summary>
        public Task<PortfolioSemiCircleModel> GetSemicircleContentForPortfolioGraph(int portfolioId, int loginId, string dateOfInterest, bool isRenneren)
        {
            if (isRenneren)
            {
                return apiStorage.PortfolioGraphAPI.GetRennerenPortfolioSemiCircleGetData(portfolioId, loginId, dateOfInterest);
            }
            // The standard semicircle call takes the date first and the portfolio id second, which
            // is the reverse of the Renneren call's order.
            return apiStorage.PortfolioGraphAPI.GetPortfolioSemiCircleGetData(dateOfInterest, portfolioId);
        }
    }
}
