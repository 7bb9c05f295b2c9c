/*
 * Wraps a list of LabelHistory records under the LabelPrintData property.
 */
using System.Collections.Generic;

namespace SharedClasses.Model
{
    public class UploadSyncFormat
    {
        public List<SharedClasses.Model.LabelHistory> LabelPrintData { get; set; }
    }
}
