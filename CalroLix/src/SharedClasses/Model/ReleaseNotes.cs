using System;
using SQLite;

namespace SharedClasses.Model
{
    /// <summary>
    /// Stored release notes, using DateTimeOffset dates and a soft-delete flag.
    /// </summary>
    [Table("ReleaseNotes")]
    public class ReleaseNotes
    {
        /// <summary>
        /// Name:  RowId
        /// Desc:  Local property used by client app for DB inserts
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int RowId { get; set; }

        public int ReleaseNoteId { get; set; }
        public string VersionNumber { get; set; }
        public string NoteDescription { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public DateTimeOffset ChangeDate { get; set; }
        /// <summary>
        /// Rows are flagged rather than removed, so readers must filter on this.
        /// </summary>
        public bool IsDeleted { get; set; }

    }
}
