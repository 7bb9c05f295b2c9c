using SQLite;

namespace SharedClasses.Model
{
    /// <summary>
    /// Firmware or config files available per printer model; no [Table], so the table takes the
    /// class name.
    /// </summary>
    public class PrinterFirmwareConfigXREF
    {
        /// <summary>
        /// Name:  RowId
        /// Desc:  Local property used by client app for DB inserts
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int RowId { get; set; }

        /// <summary>
        /// Name:  PrinterDesc
        /// Desc:  printer desc.
        /// </summary>
        public string PrinterDesc { get; set; }

        /// <summary>
        /// Name:  PrinterId
        /// Desc:  printer Id.
        /// </summary>
        public int PrinterId { get; set; }

        /// <summary>
        /// Name:  FileType
        /// Desc:  file extension.
        /// </summary>
        public string FileType { get; set; }

        /// <summary>
        /// Name:  FileVersion
        /// Desc:  file version.
        /// </summary>
        public string FileVersion { get; set; }

        /// <summary>
        /// Name:  FileLocation
        /// Desc:  file location.
        /// </summary>
        public string FileLocation { get; set; }
    }
}
