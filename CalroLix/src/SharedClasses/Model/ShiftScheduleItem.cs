using System;
using SQLite;

namespace SharedClasses.Model
{
    /// <summary>
    /// One shift within a schedule, ordered by Order.
    /// </summary>
    [Table("ShiftScheduleItem")]
    public class ShiftScheduleItem
    {
        /// <summary>
        /// Name:  RowId
        /// Desc:  Local property used by client app for DB inserts, returns RowId to web service
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int RowId { get; set; }

        public int ShiftScheduleItemId { get; set; }

        public int ShiftScheduleId { get; set; }

        /// <summary>
        /// Start time and day are stored as strings and have to be parsed before use.
        /// </summary>
        public string StartTime { get; set; }

        public string ShiftMessage { get; set; }

        public int Order { get; set; }

        public bool UseStartDate { get; set; }

        public string ShiftDay { get; set; }

        /// <summary>
        /// Not stored; computed at run time and null until set.
        /// </summary>
        [Ignore]
        public DateTime? ExpiryDateTime { get; set; }

    }
}
