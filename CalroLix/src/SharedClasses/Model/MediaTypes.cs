using SQLite;

namespace SharedClasses.Model
{
    /// <summary>
    /// Mapped to the table "MediaType" even though the class is named MediaTypes.
    /// </summary>
    [Table("MediaType")]
    public class MediaTypes
    {

        /// <summary>
        /// Name:  RowId
        /// Desc:  Local property used by client app for DB inserts
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int RowId { get; set; }

        public int MediaTypeId { get; set; }

        public string MediaType { get; set; }

    }
}
