/*
 * One notification alert: customer, portfolio and site; message text with an optional value and
 * local date; group, unit and priority; acknowledgement comment and time; push flag and last push
 * time. It also holds the phone's model, maker, serial number, OS and app version. LocalTimezone
 * is a nullable DateTime and DiffFromGMT a nullable double.
 */
using System;

namespace TorreRa.Models
{
	public partial class EDGENotificationAlertModel
	{
		public string CustomerID { get; set; }
		public int PortfolioID { get; set; }
		public string siteRefNo { get; set; }
		public string MessageText { get; set; }
		public Nullable<double> MessageValue { get; set; }
		public Nullable<System.DateTime> MessageDateLocal { get; set; }
		public int GroupId { get; set; }
		public string UnitShortDisplayName { get; set; }
		public Nullable<System.DateTime> LastUpdated { get; set; }
		public string UpdatedBy { get; set; }
		public string Priority { get; set; }
		public int EcoNotificationAlertsID { get; set; }
		public Nullable<int> UnitId { get; set; }
		public string Comment { get; set; }
		public Nullable<System.DateTime> AcknowledgedTimestamp { get; set; }
		public Nullable<bool> IsPushed { get; set; }
		public Nullable<System.DateTime> LastPushedTime { get; set; }
		public Nullable<System.DateTime> LocalTimezone { get; set; }
		public Nullable<double> DiffFromGMT { get; set; }
		public string PhoneModel { get; set; }
		public string PhoneManufacturer { get; set; }
		public string PhoneSerialNumber { get; set; }
		public string OSVersion { get; set; }
		public string appVersion { get; set; }
	}
}
