using SQLite;

namespace SharedClasses.Model
{
    /// <summary>
    /// Local table of printer models; PrinterId links PrinterSetup and PrinterXref to a row here.
    /// </summary>
    [Table("Printers")]
    public class Printers
    {
        /// <summary>
        /// Name:  RowId
        /// Desc:  Local property used by client app for DB inserts
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int RowId { get; set; }

        public int PrinterId { get; set; }

        public string PrinterDesc { get; set; }

        public double Amplification { get; set; }

    }
}
