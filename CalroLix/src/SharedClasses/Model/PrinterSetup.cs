using SharedClasses.Utilities;
using SQLite;

namespace SharedClasses.Model
{
    /// <summary>
    /// Locally configured printers; PrinterSetupId is the autoincrement key, so new rows get their
    /// id on insert.
    /// </summary>
    [Table("PrinterSetup")]
    public class PrinterSetup
    {
        [PrimaryKey, AutoIncrement]
        public int PrinterSetupId { get; set; }

        public string PrinterName { get; set; }

        public string MacAddress { get; set; }

        public string FriendlyName { get; set; }
        
        /// <summary>
        /// Defaults of 1 apply to new objects; rows read back keep their stored values.
        /// </summary>
        public int PrinterId { get; set; } = 1;

        public int MediaTypeId { get; set; } = 1;

        public int LabelTypeId { get; set; }

        public int LabelTemplateId { get; set; }

        /// <summary>
        /// Stored as int, not bool.
        /// </summary>
        public int IsActive { get; set; }

        public int MediaDarkness { get; set; }

        public PrinterType PrinterType { get; set; }

        /// <summary>
        /// All [Ignore] members below are UI state only and are lost when the row is reread.
        /// </summary>
        [Ignore]
        public string Color { get; set; }

        [Ignore]
        public string TextColor { get; set; }

        [Ignore]
        public string ImageSource { get; set; }

        [Ignore]
        public string PrinterFirmware { get; set; }

        [Ignore]
        public bool FeatureNotAvail { get; set; }

        [Ignore]
        public bool ResetButtonVisible { get; set; }

        [Ignore]
        public bool IsChecked { get; set; }

        [Ignore]
        public bool IsAddingNewPrinter { get; set; }

        [Ignore]
        public bool IsFirwareUpdate { get; set; }

        /// <summary>
        /// True only for PrinterType.Brother.
        /// </summary>
        [Ignore]
        public bool FirmwareVersionTextVisibility => this.PrinterType == PrinterType.Brother;

        [Ignore]
        public string FilePath { get; set; }

        [Ignore]
        public string NewVersionToUpdate { get; set; }

    }

    /// <summary>
    /// No [Table] attribute, so SQLite-net names its table after the class.
    /// </summary>
    public class PrinterConfigSetup
    {   
        /// <summary>
        /// Name:  RowId
        /// Desc:  Local property used by client app for DB inserts
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int RowId { get; set; }

        /// <summary>
        /// Name:  MacAddress
        /// Desc:  to identify unique printer.
        /// </summary>
        public string MacAddress { get; set; }

        /// <summary>
        /// Name:  PrinterFirmware
        /// Desc:  List of firmware supported for given printer.
        /// </summary>
        public string PrinterFirmware { get; set; }

        /// <summary>
        /// Name:  FirmwareVersion
        /// Desc:  Printer's firmware version.
        /// </summary>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Name:  ConfigVersion
        /// Desc:  Printer's configuration version.
        /// </summary>
        public string ConfigVersion { get; set; }

        /// <summary>
        /// Name:  PrinterType
        /// Desc:  Printer type.
        /// </summary>
        public PrinterType PrinterType { get; set; }

        public int PrinterId { get; set; }
    }
}
