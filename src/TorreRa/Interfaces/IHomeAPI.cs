/*
 * Async contract for loading the sites a login can access and saving login details; portfolioId is
 * a string here.
 */
using System.Threading.Tasks;
using TorreRa.Models;

namespace TorreRa.Interfaces
{
    public interface IHomeAPI
	{
		Task<AccessBasedSiteListModelList> LoadSites(string LoginName, string portfolioId);
		Task<int> SaveUserLoginDetails(UserLoginDetailsModel userDetails);
	}
}
