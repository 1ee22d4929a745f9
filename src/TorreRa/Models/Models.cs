using System.Collections.Generic;

namespace TorreRa.Models
{
    /// <summary>
    /// Model class for getting menulink for redirecting to the web
    /// </summary>
    public partial class MenuLinkToWebApplicationModel
    {
        public string MenuLink { get; set; }
        public string MenuName { get; set; }
        public string SiteRefNo { get; set; }
    }

    /// <summary>
    /// Model class holding the PortfolioList as well as the UserDeatils(Login name and user last login details)
    /// </summary>
    public class PortfolioHeaderUserDetailsModel
    {
        public IList<AccessBasedPortfolioListModel> PortfolioList { get; set; }
        /// <summary>
        /// HeaderDetails is the raw stored-procedure row and supplies the last login date and full
        /// name shown in the header.
        /// </summary>
        public usp_Mobile_GetHeaderUserDetails_Result HeaderDetails { get; set; }
    }

    /// <summary>
    /// Result structure for portfolio list
    /// </summary>
    public class AccessBasedPortfolioListModel
    {
        /// <summary>
        /// The portfolio identifier is carried as a string, not a number, so compare it as text.
        /// </summary>
        public string PortFolioId { get; set; }
        public string PortFolioName { get; set; }
    }

    /// <summary>
    /// Model class for holding the list of Sites accessible by the user based on the organization and user level
    /// </summary>
    public partial class AccessBasedSiteListModel
    {
        public string SiteRefNo { get; set; }
        public string SiteName { get; set; }
        public string sitedisplayname { get; set; }
        /// <summary>
        /// IsRenneren is per site. AccessBasedSiteListModelList.IsAllRennerenSite summarises it across
        /// the whole SitesList.
        /// </summary>
        public bool IsRenneren { get; set; }
    }

    public partial class AccessBasedSiteListModelList
    {
        public IList<AccessBasedSiteListModel> SitesList { get; set; }
        /// <summary>
        /// This is true only when every site in SitesList has IsRenneren set.
        /// </summary>
        public bool IsAllRennerenSite { get; set; }
    }

    /// <summary>
    /// Model class for getting headerData
    /// </summary>
    public partial class usp_Mobile_GetHeaderUserDetails_Result
    {
        public string LastLoginDate { get; set; }
        public string FirstLastName { get; set; }
    }

    /// <summary>
    /// Model class for holding the login details of the user.
    /// </summary>
    public class LoginDetailsModel
    {
        public string LoginName { get; set; }
        public string EmailAddress { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string LastLoginDate { get; set; }
        /// <summary>
        /// IsExpired is a string, unlike IsActive, so it must be compared as text rather than
        /// tested as a bool.
        /// </summary>
        public string IsExpired { get; set; }
        public bool IsActive { get; set; }
    }

    public partial class UserLoginDetailsModel
    {
        public int LoginId { get; set; }
        /// <summary>
        /// Timestamps are sent as strings, so their format has to match what the service expects.
        /// </summary>
        public string LastLogout { get; set; }
        public string AppStart { get; set; }
        public string AppEnd { get; set; }
        /// <summary>
        /// OSTypeId and AppTypeId are numeric codes whose meaning is defined by the service.
        /// </summary>
        public int OSTypeId { get; set; }
        public string OSVersion { get; set; }
        public string DeviceModel { get; set; }
        public string ManufacturerName { get; set; }
        public string IPAddress { get; set; }
        public int AppTypeId { get; set; }
        public string AppVersion { get; set; }
        public string ManufacturerDeviceId { get; set; }
    }

    public partial class PortfolioSemiCircleModel
    {
        public string PortFolioName { get; set; }
        /// <summary>
        /// The ACC and MAT figures come in pairs for cost, energy, CO2 and water, all as
        /// preformatted strings.
        /// </summary>
        public string ACCCost { get; set; }
        public string MATCost { get; set; }
        public string ACCEnergy { get; set; }
        public string MATEnergy { get; set; }
        public string ACCCo2 { get; set; }
        public string MATCo2 { get; set; }
        public string ACCWater { get; set; }
        public string MATWater { get; set; }
        public string Time1 { get; set; }
    }
}
