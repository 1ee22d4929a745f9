/*
 * Defines a raw per-site summary row, widget and per-site models whose totals and counts are
 * strings, a site item row with its display version, and a comment-count pair. Moving raw numbers
 * into the widget models means formatting each nullable total or count as text and choosing what
 * null becomes. The four string fields of MarsWidgetDataSitesModel mirror the widget totals and
 * counts.
 */
using System;

namespace TorreRa.Models
{
    public class usp_EDGE4_GetPortfolioMARSSummaryInfo_Result
    {
        public string sitename { get; set; }
        public string siterefno { get; set; }
        /// <summary>
        /// Open and closed items each have a nullable count and a nullable total, kept in separate
        /// fields.
        /// </summary>
        public Nullable<int> ItemOpenCountSavings { get; set; }
        public Nullable<double> ItemOpenSavingsTotal { get; set; }
        public Nullable<int> ItemCloseCountSavings { get; set; }
        public Nullable<double> ItemCloseSavingsTotal { get; set; }
        public Nullable<int> TotalEPTComments { get; set; }
        public Nullable<int> TotalClientComments { get; set; }

        /// <summary>
        /// Currency text kept beside the totals rather than inside them.
        /// </summary>
        public string SavingsCurrency { get; set; }
    }
    public class MarsWidgetDataModel
    {
        public string SavingsPendingTotal { get; set; }
        public string OpenItemsCount { get; set; }
        public string SavingsAchievedTotal { get; set; }
        public string ClosedItemsCount { get; set; }

        /// <summary>
        /// Fully qualified because only System is imported here; it starts as null.
        /// </summary>
        public System.Collections.Generic.IList<MarsComments> CommentsList { get; set; }

        public bool IsDataAvailable { get; set; }

        /// <summary>
        /// Separate from IsDataAvailable, so the comments can be flagged missing while totals
        /// exist, or the reverse.
        /// </summary>
        public bool IsMarsCommentsDataAvailable { get; set; }
    }
    
    public class MARSSiteInfoDisplayModel
    {
        /// <summary>
        /// Every display field is a string, including the IDs and DateIssued, so dates and amounts
        /// are already formatted when stored.
        /// </summary>
        public string MARSItemId { get; set; }
        public string CategoryID { get; set; }
        public string Category { get; set; }
        public string Description { get; set; }
        public string SavingsPotential { get; set; }
        public string Currency { get; set; }
        public string SavingsType{ get; set; }
        public string DateIssued { get; set; }
    }
    public class MARSSiteInfoModel
    {
        public string siterefno { get; set; }
        public Nullable<double> OpenItemSavingsTotal { get; set; }
        public string SavingsCurrency { get; set; }
        /// <summary>
        /// itemid, categoryid and SavingsTypeID are nullable ints here but strings in the display
        /// model.
        /// </summary>
        public Nullable<int> itemid { get; set; }
        public Nullable<System.DateTime> dateOfIssue { get; set; }
        public Nullable<int> categoryid { get; set; }
        public string categoryName { get; set; }
        public string itemDescription { get; set; }
        public string SavingsType { get; set; }
        public Nullable<int> SavingsTypeID { get; set; }
    }

    public class MarsWidgetDataSitesModel
    {
        public string SiteName { get; set; }
        public string SavingsPendingTotal { get; set; }
        public string OpenItemsCount { get; set; }
        public string SavingsAchievedTotal { get; set; }
        public string ClosedItemsCount { get; set; }
    }

    public class MarsComments
    {
        public string CommentBy { get; set; }

        /// <summary>
        /// A float rather than an int, so fractional counts can be stored.
        /// </summary>
        public float Count { get; set; }
    }
}
