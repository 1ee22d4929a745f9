/*
 * Login details passed to SaveUserLoginDetails: username, error fields, site and role, an active
 * flag, last save times in UTC and local time, and the schedule generation window. It also holds
 * the dashboard path, push and notification flags, and phone details. OSType here is a nullable
 * double, not the OSType enum, so an enum value must be converted to fit it.
 */
using System;

namespace TorreRa.Models
{
	public partial class UserLoginDetailsModel
	{
		public string Username { get; set; }
		public string ErrorMessage { get; set; }
		public string ErrorResult { get; set; }
		public Nullable<int> SiteId { get; set; }
		public Nullable<bool> IsActive { get; set; }
		public Nullable<System.DateTime> LastSaveDateTimeUTC { get; set; }
		public Nullable<System.DateTime> LastSaveDateTimeLocal { get; set; }
		public string UserLoginExists { get; set; }
		public Nullable<int> ScheduleActiveDays { get; set; }
		public string SelectedDashboardNamePath { get; set; }
		public Nullable<int> RoleID { get; set; }
		public Nullable<int> LastScheduleGeneratedDays { get; set; }
		public Nullable<System.DateTime> LastScheduleGeneratedFrom { get; set; }
		public Nullable<System.DateTime> LastScheduleGeneratedTo { get; set; }
		public Nullable<bool> IsPushEnabled { get; set; }
		public string DeviceId { get; set; }
		public string PhoneModel { get; set; }
		public string PhoneManufacturer { get; set; }
		public string PhoneSerialNumber { get; set; }
		public string appVersion { get; set; }
		public int PhoneIndex { get; set; }
		public Nullable<bool> IsNotificationEnabled { get; set; }
		public Nullable<double> OSType { get; set; }
	}
}
