/*
 * Nests settings into a group of schedules, where each schedule holds values with day and time
 * ranges, links and a data field. The lists are List<T> and start as null, so each level must be
 * created before items are added.
 */
using System.Collections.Generic;

namespace TorreRa.Models
{
    public class SettingsModel
    {
        public string GroupName { get; set; }

        public List<SchedulesModel> ScheduleList { get; set; }

        public string KPICreateLink { get; set; }

    }

    public class SchedulesModel
    {
        public string Name { get; set; }

        public string Link { get; set; }

        public string Type { get; set; }

        public List<SchedulesValueModel> Values { get; set; }

    }

    public partial class SchedulesValueModel
    {

        /// <summary>
        /// Start and end days and times are all strings, so neither order nor format is checked
        /// when they are set.
        /// </summary>
        public string StartDay { get; set; }

        public string EndDay { get; set; }

        public string StartTime { get; set; }

        public string EndTime { get; set; }

        public string TimeScheduleName { get; set; }

        public string DataType { get; set; }

        public string EdgeParameterLink { get; set; }

        public string EdgeBasicLink { get; set; }

        public int DataFieldId { get; set; }

        public string DataFieldName { get; set; }
    }
}
