/*
 * Groups the six API contracts as get-only properties reached through one object.
 */
namespace TorreRa.Interfaces
{
    public interface IStorageAPI
	{
		IHomeAPI HomeAPI { get; }
		IEcoAlertsAPI EcoAlertsAPI { get; }
		IEcoSavingsAPI EcoSavingsAPI { get; }
		IPortfolioGraphAPI PortfolioGraphAPI { get; }
		ISettingsAPI SettingsAPI { get; }
		ISiteInfoAPI SiteInfoAPI { get; }
	}
}
