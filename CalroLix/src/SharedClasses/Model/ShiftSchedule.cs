using System;
using SQLite;

namespace SharedClasses.Model
{
    /// <summary>
    /// Per-account shift schedule header; items link to it through ShiftScheduleId.
    /// </summary>
    [Table("ShiftSchedule")]
    public class ShiftSchedule
    {
        /// <summary>
        /// Name:  RowId
        /// Desc:  Local property used by client app for DB inserts, returns RowId to web service
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int RowId { get; set; }

        public int ShiftScheduleId { get; set; }

        public int AccountId { get; set; }

        public bool IsEnabled { get; set; }

        public DateTimeOffset CreateDate { get; set; }

        public DateTimeOffset ChangeDate { get; set; }
    }
}
