/*
 * Async contract for portfolio chart data: per-site performance rows and semi-circle summary
 * totals. Both row methods take identical parameters and return the same type. The semi-circle
 * pair take the date and portfolio in different orders, and only the Renneren one takes a login
 * id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorreRa.Models;

namespace TorreRa.Interfaces
{
    /// <summary>
    /// Data for the portfolio performance charts. The Renneren and non-Renneren variants take different
    /// arguments.
    /// </summary>
    public interface IPortfolioGraphAPI
	{
		Task<List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result>> GetRennerenSitesForPortfolioGraph(int PortfolioId, string CurrentPeriod, string loginname, string UnitId, int CategoryID);
		Task<List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result>> GetSitesForPortfolioGraph(int PortfolioId, string CurrentPeriod, string loginname, string UnitId, int CategoryID);
		Task<PortfolioSemiCircleModel> GetPortfolioSemiCircleGetData(string dateOfInterest, int portfolioId);
		Task<PortfolioSemiCircleModel> GetRennerenPortfolioSemiCircleGetData(int portfolioId, int loginId, string DateOfInterest);

    }
}
