using System;
using SQLite;

namespace SharedClasses.Model
{
    /// <summary>
    /// Local table of label sizes and types received from the service.
    /// </summary>
    [Table("LabelType")]
    public class LabelType
    {
        /// <summary>
        /// Name:  RowId
        /// Desc:  Local property used by client app for DB inserts, returns RowId to web service
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int RowId { get; set; }

        public int LabelTypeId { get; set; }

        public string Description { get; set; }
        
        public DateTimeOffset ChangeDate { get; set; }

        public string SizeDescription { get; set; }

        public string ImageUrl { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// Orientation/Dimension = Lbl_W_H category
        /// </summary>
        [Ignore]
        public double LabelWidth { get; set; }

        /// <summary>
        /// Orientation/Dimension = Lbl_W_H category
        /// </summary>
        [Ignore]
        public double LabelHeight { get; set; }

        [Ignore]
        public double LabelRotation { get; set; }
    }

}
