/*
 * Async contract returning schedule setting rows and KPI setting rows for a portfolio, site and
 * login, both as SchedulesValueModel lists.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorreRa.Models;

namespace TorreRa.Interfaces
{
    public interface ISettingsAPI
	{
		Task<List<SchedulesValueModel>> GetSettings(int portfolioID, string siteRefNo, int loginId);
		Task<List<SchedulesValueModel>> GetKPISettings(int portfolioID, string siteRefNo, int loginId);
	}
}
