/*
 * Alarm condition details for one alert: short and long descriptions, unit display names, notes,
 * and a reading value and log time that can both be null.
 */
using System;

namespace TorreRa.Models
{
	public partial class AlarmGetSetupModel
	{
		public int AlertID { get; set; }
		public string AlarmConditionShortDesc { get; set; }
		public string AlarmConditionLongDesc { get; set; }
		public string UnitShortDisplayName { get; set; }
		public string UnitLongDisplayName { get; set; }
		public Nullable<float> Value { get; set; }
		public Nullable<System.DateTime> LogDateTime { get; set; }
		public string Notes { get; set; }
	}



}
