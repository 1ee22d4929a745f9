/*
 * Lazily creates and caches one client per API area. The first read of a property constructs the
 * client, and later reads return the same object. The home, eco-alerts and eco-savings clients get
 * this StorageAPI as their constructor argument. The graph, settings and site-info clients are
 * built without it.
 */
using TorreRa.Interfaces;

namespace TorreRa.Storage
{
    internal class StorageAPI : IStorageAPI
    {
        #region Private Members

        /// <summary>
        /// Each field stays null until its property is first read.
        /// </summary>
        IHomeAPI homeAPI;
        IEcoAlertsAPI ecoAlertsAPI;
        IEcoSavingsAPI ecoSavingsAPI;
        IPortfolioGraphAPI portfolioGraphAPI;
        ISettingsAPI settingsAPI;

        ISiteInfoAPI siteInfoAPI;
        
        #endregion

        #region Constructor and Related Methods

        /// <summary>
        /// HomeViewModel and AlertsService each construct their own StorageAPI, so their cached
        /// clients are separate objects.
        /// </summary>
        public StorageAPI()
        {
        }

        #endregion

        #region Public Methods

        public IHomeAPI HomeAPI
        {
            get
            {
                if (homeAPI == null)
                {
                    homeAPI = new HomeAPI(this);
                }
                return homeAPI;
            }
        }
        public IEcoAlertsAPI EcoAlertsAPI
        {
            get
            {
                if (ecoAlertsAPI == null)
                {
                    ecoAlertsAPI = new EcoAlertsAPI(this);
                }
                return ecoAlertsAPI;
            }
        }

        public IEcoSavingsAPI EcoSavingsAPI
        {
            get
            {
                if (ecoSavingsAPI == null)
                {
                    ecoSavingsAPI = new EcoSavingsAPI(this);
                }
                return ecoSavingsAPI;
            }
        }

        public IPortfolioGraphAPI PortfolioGraphAPI
        {
            get
            {
                if (portfolioGraphAPI == null)
                {
                    // Unlike HomeAPI, EcoAlertsAPI and EcoSavingsAPI, this client takes no
                    // reference to this StorageAPI.
                    portfolioGraphAPI = new Storage.PortfolioGraphAPI();
                }
                return portfolioGraphAPI;
            }
        }
        public ISettingsAPI SettingsAPI
        {
            get
            {
                if (settingsAPI == null)
                {
                    settingsAPI = new Storage.SettingsAPI();
                }
                return settingsAPI;
            }
        }

        public ISiteInfoAPI SiteInfoAPI
        {
            get
            {
                if (siteInfoAPI == null)
                {
                    siteInfoAPI = new SiteInfoAPI();
                }
                return siteInfoAPI;
            }
        }

        #endregion
    }
}
