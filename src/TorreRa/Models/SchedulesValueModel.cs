/*
 * One row shared by the schedule and KPI setting lists. It combines a setup's period and schedule
 * type, an unoccupied time range, four flags, room and HVAC names, unit category and display
 * names, and a reading value. It also carries alarm timestamps and condition, notes, active days
 * and a threshold. Nearly every field is a string or nullable, so a row can leave most of them
 * empty.
 */
using System;

namespace TorreRa.Models
{
	public partial class SchedulesValueModel
	{
		public int SetupID { get; set; }
		public string PeriodName { get; set; }
		public string ScheduleType { get; set; }
		public string TimePeriod { get; set; }
		/// <summary>
		/// The unoccupied range appears twice: as text here and as nullable dates in
		/// UnOccScheduleFromDate and UnOccScheduleToDate.
		/// </summary>
		public string UnOccScheduleFrom { get; set; }
		public string UnOccScheduleTo { get; set; }
		/// <summary>
		/// These are the display names of the four flags; the matching nullable bools are
		/// IsWarmUpFlag, IsCoolDownFlag, IsPeakFlag and IsGridLoadFlag.
		/// </summary>
		public string WarmUpFlagDisplayName { get; set; }
		public string CoolDownFlagDisplayName { get; set; }
		public string PeakUnitFlagDisplayName { get; set; }
		public string GridLoadFlagDisplayName { get; set; }
		public string AlarmConditionShortDesc { get; set; }
		public string RoomName { get; set; }
		public string HVACName { get; set; }
		/// <summary>
		/// UnitCategoryId is a string, while UnitId is a nullable int.
		/// </summary>
		public string UnitCategoryId { get; set; }
		public string UnitCategoryName { get; set; }
		public string UnitShortDisplayName { get; set; }
		public string UnitLongDisplayName { get; set; }
		public string Type { get; set; }
		public Nullable<int> UnitDataTypeID { get; set; }
		public Nullable<int> UnitId { get; set; }
		public Nullable<float> Value { get; set; }
		public Nullable<System.DateTime> LogDateTime { get; set; }
		public Nullable<System.DateTime> UnOccScheduleFromDate { get; set; }
		public Nullable<System.DateTime> UnOccScheduleToDate { get; set; }
		public Nullable<bool> IsWarmUpFlag { get; set; }
		public Nullable<bool> IsCoolDownFlag { get; set; }
		public Nullable<bool> IsPeakFlag { get; set; }
		public Nullable<bool> IsGridLoadFlag { get; set; }
		public string AlarmCommentTypeDesc { get; set; }
		public Nullable<System.DateTime> ReceiptTimestamp { get; set; }
		public Nullable<System.DateTime> AlertTimestamp { get; set; }
		public Nullable<System.DateTime> ClearedTimestamp { get; set; }
		public Nullable<System.DateTime> AcknowledgedTimestamp { get; set; }
		public Nullable<double> AlertDurationMin { get; set; }
		public Nullable<int> AlarmConditionId { get; set; }
		public string AlarmConditionLongDesc { get; set; }
		public string Notes { get; set; }
		/// <summary>
		/// Each weekday has one nullable flag, and DayHol adds one more; null is distinct from
		/// false.
		/// </summary>
		public Nullable<bool> DayMon { get; set; }
		public Nullable<bool> DayTue { get; set; }
		public Nullable<bool> DayWed { get; set; }
		public Nullable<bool> DayThu { get; set; }
		public Nullable<bool> DayFri { get; set; }
		public Nullable<bool> DaySat { get; set; }
		public Nullable<bool> DaySun { get; set; }
		public Nullable<bool> DayHol { get; set; }
		public Nullable<double> Threshold { get; set; }
	}
}
