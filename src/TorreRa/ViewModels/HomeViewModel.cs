/*
 * Gives a view access to site loading, menu link lookup and saving login details, all through
 * clients from its own StorageAPI. Menu links are cached per view-model instance across all sites
 * it has queried.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorreRa.Models;
using TorreRa.Storage;

namespace TorreRa.ViewModels
{
    public class HomeViewModel
    {
        public HomeViewModel()
        {
            apiStorage = new StorageAPI();
        }
        #region Public Methods

        public async Task<AccessBasedSiteListModelList> GetSites(string LoginName, string portfolioId)
        {
            return await apiStorage.HomeAPI.LoadSites(LoginName, portfolioId);
        }

        #endregion

        #region Private Members

        private Interfaces.IStorageAPI apiStorage;

        #endregion
        private List<MenuLinkToWebApplicationModel> objMenuLinksModel { get; set; }
        /// <summary>
        /// Matching compares trimmed SiteRefNo values. For example, a cached "S1 " satisfies a
        /// request for "S1" with no API call. Fetched links are appended to the cache, not swapped
        /// in. A site whose fetch yields no matching links is fetched again on every call.
        /// </summary>
        public async Task<List<MenuLinkToWebApplicationModel>> GetWebMenuLinks(int portfolioId, string siteRefNo, int loginId)
        {
            if (objMenuLinksModel != null && objMenuLinksModel.Any(p => p.SiteRefNo.Trim() == siteRefNo.Trim()))
            {
                return objMenuLinksModel.Where(p => p.SiteRefNo.Trim() == siteRefNo.Trim()).ToList();
            }

            if (objMenuLinksModel == null)
            {
                objMenuLinksModel = new List<MenuLinkToWebApplicationModel>();
            }

            var list = await apiStorage.SiteInfoAPI.GetWebMenuLinks(portfolioId, siteRefNo, loginId);
            if (list != null)
            {
                foreach (var item in list)
                {
                    objMenuLinksModel.Add(item);
                }

                return objMenuLinksModel.Where(p => p.SiteRefNo.Trim() == siteRefNo.Trim()).ToList();
            }

            // A null list from the API leaves the cache as it is and returns an empty list.
            return new List<MenuLinkToWebApplicationModel>();
        }

        public async Task<int> SaveUserDetails(UserLoginDetailsModel userDetails)
        {
            return await apiStorage.HomeAPI.SaveUserLoginDetails(userDetails);
        }
    }
}
