/*
 * Holds one threshold row in which every field except Id and IsActive is nullable, so an unset
 * value stays distinct from zero or false.
 */
using System;

namespace TorreRa.Models
{
    public partial class AlertThreshold
    {
        public int Id { get; set; }
        public Nullable<int> SetupId { get; set; }
        public Nullable<int> TimeScheduleId { get; set; }
        public Nullable<int> PeriodGroupId { get; set; }
        public Nullable<double> Threshold { get; set; }
        public Nullable<bool> IsBaseThreshold { get; set; }
        /// <summary>
        /// ValidFrom and ValidTo are independent nullables; nothing here requires ValidFrom to come
        /// first.
        /// </summary>
        public Nullable<System.DateTime> ValidFrom { get; set; }
        public Nullable<System.DateTime> ValidTo { get; set; }
        public Nullable<System.DateTime> CreateDate { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// Kept apart from Threshold, so a row can carry two threshold values at once.
        /// </summary>
        public Nullable<double> ExistingTH { get; set; }
    }
}
