/*
 * Uploads pending LabelHistory rows through the IUploadLogic service resolved from
 * IocServiceProvider. It marks those rows uploaded on success, then deletes old label history and
 * reports the outcome through the shared TrackEvent.dictEvent. Retry failures raised by the
 * service reach SpecialHandlerAction, which appends text to Messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalroLix.Interfaces;
using SharedClasses.DataSources;
using SharedClasses.Model;
using SharedClasses.Utilities;
using Microsoft.Extensions.DependencyInjection;


namespace CalroLix.DataSources
{
    public class UploadLogic
    {
        /// <summary>
        /// Appended to on each retry failure and never reset here, so its text grows across calls.
        /// </summary>
        public static string Messages { get; private set; }

        public static async Task<string> UploadLabelHistory()
        {             
            // Clears events left from earlier callers so the final report holds only this run's
            // entries.
            TrackEvent.dictEvent.Clear();
            string restResultMsg = "No rows to update.";
            List<LabelHistory> rows2Upload = await LabelHistoryDataSource.AnyLabelHistoryToUpload();
                        
            if(rows2Upload != null && rows2Upload.Any())
            {
                IUploadLogic uploadLogic = IocServiceProvider.ServiceProvider.GetService<IUploadLogic>();

                // Attaches the handler only when none is set, so repeated calls don't stack
                // duplicate handlers.
                if (uploadLogic.SpecialHandler == null)
                    uploadLogic.SpecialHandler += SpecialHandlerAction;

                RestResult anyResult = await uploadLogic?.UploadLabelData(rows2Upload);

                if (anyResult != null )
                {


                    // Rows are marked uploaded only when Message is exactly "Success", and that
                    // text becomes the return value.
                    if (anyResult.Message == "Success")
                    {
                        LabelHistoryDataSource.UpdateLabelHistoryUploadDate(rows2Upload);

                        TrackEvent.dictEvent.Add("Upload " + anyResult.Status.ToString(), anyResult.Message + " Row Count: " + rows2Upload.Count.ToString());
                        restResultMsg = anyResult.Message;
                    }

                    // A non-200 result is reported at once, and the returned text becomes
                    // StatusCode in place of any earlier message.
                    if (anyResult.HttpStatusCode != 200)
                    {
                        TrackEvent.dictEvent.Add("Upload Failed", "Row Count: " + rows2Upload.Count.ToString() + " - " + anyResult.HttpStatusCode.ToString() + " - Message: " + anyResult.Message);
                        TrackEvent.TrackThisEvent(TrackEvent.dictEvent);
                        // Cleared once sent, so the report at the end does not send it again.
                        TrackEvent.dictEvent.Clear();

                        restResultMsg = anyResult.StatusCode;
                    }

                }
  
             }

            // Delete old rows 
            int anyRowDeleted = await LabelHistoryDataSource.LabelHistoryDelete();
            // Old rows are deleted whether or not anything was uploaded.
            if (anyRowDeleted > 0)
            {
                TrackEvent.dictEvent.Add("Label History Delete", " Row Count: " + anyRowDeleted.ToString());
            }

            // Sends all collected events in one report, and only when there are any.
            if (TrackEvent.dictEvent.Count > 0)
                TrackEvent.TrackThisEvent(TrackEvent.dictEvent);

            return restResultMsg;
        }


        /// <summary>
        /// The sender argument carries the number of seconds tried, and is written into the message
        /// as is.
        /// </summary>
        private static void SpecialHandlerAction(object triedSecond, EventArgs e)
        {
            Messages += $"\nUpload failed; tried for 3 times, \nTried for:- {triedSecond?.ToString()} seconds.";
        }


    }
}
