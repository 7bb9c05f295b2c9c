using SQLite;

namespace SharedClasses.Model
{
    /// <summary>
    /// Maps a printer to a label id with offset values; table name "PrintersXref".
    /// </summary>
    [Table("PrintersXref")]
    public class PrinterXref
    {
        /// <summary>
        /// Name:  RowId
        /// Desc:  Local property used by client app for DB inserts
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int RowId { get; set; }

        public int PrinterLabelId { get; set; }

        public int PrinterId { get; set; }

        public int LabelId { get; set; }

        public int OffSet { get; set; }

		public int vOffset { get; set; }

    }
}
