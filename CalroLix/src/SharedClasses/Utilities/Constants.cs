/*
 * Holds shared string constants: colours and icon names for the print button and menu, keys for
 * stored values, log file names, message texts, a date format and the demo printer name.
 */
namespace SharedClasses.Utilities
{
    /// <summary>
    /// Creating Constant class .
    /// </summary>
    public class Constants
    {
        public const string Print_Button_Enabled_Color = "#0081C6";
        public const string Print_Button_Disabled_Color = "#DDDDDD";
        public const string Print_Button_Enable_Image = "printIcon.png";
        public const string Print_Button_Disabled_Image = "GreyPrintIcon.png";
        public const string Menu_Selected_Color = "#007AC9";
        public const string Menu_Selected_White_Color = "#FFFFFF";
        public const string Prompt_Field_Content = "PromptFieldContent";
        public const string Prompt_Preservation = "Prompt Preservation";

        public const string Http_Message = "Unauthorized";
        /// <summary>
        /// Log file names begin with a slash so they can be appended directly to a folder path.
        /// </summary>
        public const string Print_Preview_Flex_Log = "/PrinPreviewFlexLog.csv";
        public const string Label_View_Log= "/LabelView.csv";

        public const string Batch_View_Log = "/BatchView.csv";
        public const string Batch_Details_View_Log = "/BatchDetailsView.csv";
        public const string Reprint_Main_View_Log= "/reprintMainView.csv";

        /// <summary>
        /// Key strings for offline mode and its timestamp; Description_Toggle below is the key
        /// whose stored value maps to Enums.DescriptionSelected.
        /// </summary>
        public const string Offline_Mode = "OfflineMode";
        public const string Offline_TimeStamp = "OfflineTimeStamp";

        public const string Http_Message_Success = "Success";
        internal const string About_Screen_Date_Format = "dd-MMM-yyyy HH:mm tt";
        internal const string Description_Toggle = "DescriptionToggle";
        internal const string DemoPrinterName = "Demo";
    }
}
