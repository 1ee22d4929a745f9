using System.Collections.Generic;

namespace TorreRa.Models
{
    /// <summary>
    /// Model structure for getting widgetList
    /// </summary>
    public partial class usp_Mobile_GetWidgetsDefault_Result
    {
        public string WidgetName { get; set; }
        /// <summary>
        /// Order sets the position of the widget. Sort by it, because list order is not guaranteed.
        /// </summary>
        public int Order { get; set; }
    }

    /// <summary>
    /// Model holding the widgetlist
    /// </summary>
    public class WidgetModelList
    {
        public IList<usp_Mobile_GetWidgetsDefault_Result> WidgetList { get; set; }
    }

    /// <summary>
    /// Model class for holding the widgetSetup list
    /// </summary>
    public partial class usp_EDGE4_GetWidgetSetupListForSiteOrPortfolioForDisplay_Result
    {
        public int widgetID { get; set; }
        public string widgetName { get; set; }
        /// <summary>
        /// The camelCase names here match the stored-procedure columns. WidgetDisplayModel mirrors
        /// them field for field.
        /// </summary>
        public int orderID { get; set; }
    }

    /// <summary>
    /// Model class for displaying the widgetSetup values
    /// </summary>
    public class WidgetDisplayModel
    {
        public int widgetID { get; set; }
        public string widgetName { get; set; }
        public int orderID { get; set; }
    }

    /// <summary>
    /// Result Model structure for setting up widgetLayout Sps
    /// </summary>
    public partial class usp_EDGE4_WidgetLayoutGetMultipleInstances_Result
    {
        public int? WidgetId { get; set; }
        public string WidgetName { get; set; }
        /// <summary>
        /// WidgetInstanceId is nullable, and a widget can have several instances that share one
        /// WidgetId.
        /// </summary>
        public int? WidgetInstanceId { get; set; }
        public string WidgetTitle { get; set; }
    }

    /// <summary>
    /// Model class for holding the Widget SetUp (used to bind to UI)
    /// </summary>
    public class WidgetSetUpModel
    {
        public int WidgetSetupID { get; set; }
        public string widgetName { get; set; }
        /// <summary>
        /// IsCreated marks whether this widget already has a setup for the site or portfolio, and
        /// the UI binds to it.
        /// </summary>
        public bool IsCreated { get; set; }
        public string WidgetTitle { get; set; }
    }
}
