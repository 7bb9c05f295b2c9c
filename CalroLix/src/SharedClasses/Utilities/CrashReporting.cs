using System;
using System.Collections.Generic;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using CalroLix.DataSources;

namespace SharedClasses.Utilities
{

    /// <summary>
    /// App Center crash callbacks that attach location, printer and account data to each report.
    /// </summary>
    public class CrashReporting
    {
        /// <summary>
        /// Tag used for App Center log entries.
        /// </summary>
        public const string TAG = "AppCenterXamarinLog";
        /// <summary>
        /// Provides error attachments callback.
        /// <param name="report">error report property.</param>
        /// <returns>Error attachment log property.</returns>
        /// </summary>
        public IEnumerable<ErrorAttachmentLog> GetErrorAttachmentsCallback(ErrorReport report)
        {
            return GetErrorAttachments();
        }

        /// <summary>
        /// Determines whether [should process] [the specified report].
        ///<param name="report">error report property.</param>
        /// <returns>True or false.</returns>
        /// </summary>
        public bool ShouldProcess(ErrorReport report)
        {
            AppCenterLog.Info(TAG, "Determining whether to process error report");
            // Every crash report is always sent.
            return true;
        }

        /// <summary>
        /// Gets the error attachments.
        /// </summary>
        /// <returns>List of Error Attachment Log.</returns>
        public IEnumerable<ErrorAttachmentLog> GetErrorAttachments()
        {
            try
            {
                var location = LocationDataSource.GetLocation();
                if (location is null)
                {
                    // With no stored location the report goes out with no attachments (null).
                    return default;
                }

                var logicLogin = new LoginDataSource();
                location.Printers = PrinterSetupDataSource.GetPrinterSetup();
                location.TimeStamp = DateTime.Now.ToLongDateString();
                // A missing user or login gives an empty account name, not an exception.
                location.Account = logicLogin.GetUserLogin(UserInfoDataSource.GetUserInfo("User")?.Value)?.AccountDescription ?? "";
                // The whole location object, printers included, is serialised into the text
                // attachment.
                var locationADJson = JsonConvert.SerializeObject(location, Formatting.Indented);

                // Attach some text
                string text = locationADJson;
                //Another safe way to attach text files is to use AttachmentWithText
                ErrorAttachmentLog textAttachment = ErrorAttachmentLog.AttachmentWithText(text, "crashAttach.txt");
                return new[] { textAttachment };

            }
            catch (Exception)
            {
                return default;
            }
        }

    }
}
