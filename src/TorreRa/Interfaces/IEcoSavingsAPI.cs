/*
 * Async contract returning eco-savings rows for a portfolio, site and login, selected by a period
 * type passed as an int.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorreRa.Models;

namespace TorreRa.Interfaces
{
	public interface IEcoSavingsAPI
	{
		Task<List<EcoSavingsModel>> GetEcoSavings(int portfolioId, string siteRefNo, int loginId, int periodType);
	}
}
