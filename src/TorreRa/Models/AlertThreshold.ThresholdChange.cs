/*
 * One threshold change for an alert: a validity window, the new threshold as a double, the old
 * threshold as text, and update details. ValidToDate, IsExpired and NewTresholdApplied can be
 * null.
 */
using System;

namespace TorreRa.Models
{
	public partial class AlertThreshold
	{
		public int AlertThresholdID { get; set; }
		public int AlertID { get; set; }
		public System.DateTime CreatedDate { get; set; }
		public System.DateTime ValidFromDate { get; set; }
		public Nullable<System.DateTime> ValidToDate { get; set; }
		public double NewThreshold { get; set; }
		public string OldThreshold { get; set; }
		public Nullable<bool> IsExpired { get; set; }
		public Nullable<System.DateTime> LastUpdatedtDate { get; set; }
		public string LastUpdatedBy { get; set; }
		public bool? NewTresholdApplied { get; set; }
	}
}
