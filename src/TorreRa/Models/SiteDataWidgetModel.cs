/*
 * Data shapes for the site data widget: a row type with a parameter name, a string value, a group
 * id and a non-nullable timestamp, and a display model with two year labels and a list of entries
 * that each hold a current value and a reference value side by side.
 */
using System;
using System.Collections.Generic;

namespace TorreRa.Models
{
    /// <summary>
    /// Result Model structure for Site Data widget Sps
    /// </summary>
    public partial class usp_EDGE4_SiteDataWidgetGetData_Result
    {
        public string ParameterName { get; set; }
        public string Val { get; set; }
        public int ParaGroupId { get; set; }
        public DateTime Time1 { get; set; }

    }

    public class SiteDataWidgetDisplayModel
    {
        public string ReferenceYear { get; set; }
        public string CurrentYear { get; set; }
        public IList<SiteDataGridDataModel> siteDataList { get; set; }
        public bool IsDataAvailable { get; set; }
    }

    public class SiteDataGridDataModel
    {
        public int GroupId { get; set; }
        public string ParameterName { get; set; }
        public string CurrentValue { get; set; }
        public string ReferenceValue { get; set; }
    }

}
