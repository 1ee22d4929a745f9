/*
 * One alert row for a portfolio and site: message, log time, local start and end times, an
 * optional alarm value with its unit name, category, comments and customer. Most dates and values
 * can be null.
 */
using System;

namespace TorreRa.Models
{
	public partial class EcoAlertsDataModel
	{
		public int PortfolioID { get; set; }
		public string siteRefNo { get; set; }
		public Nullable<int> UnitId { get; set; }
		public string AlertMsg { get; set; }
		public Nullable<System.DateTime> LogDateTime { get; set; }
		public Nullable<System.DateTime> AlertStartTimeLocal { get; set; }
		public Nullable<System.DateTime> AlertEndTimeLocal { get; set; }
		public Nullable<float> AlarmValue { get; set; }
		public string Category { get; set; }
		public string AlarmUnitShortDisplayName { get; set; }
		public string CommentsDesc { get; set; }
		public string CustomerID { get; set; }
	}
}
