// Stand-in for the App Center SDK (Microsoft.AppCenter, .Crashes, .Analytics): a plain
// replacement that writes each start, event, error and log line to appcenter.log in the app's
// data folder instead of sending it to the service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services) =>
            AppCenterLog.Write("start " + string.Join(",", services.Select(s => s.Name)));

        public static void SetUserId(string userId) => AppCenterLog.Write("user " + userId);
    }

    public static class AppCenterLog
    {
        static readonly object gate = new object();

        public static void Info(string tag, string message) => Write(tag + " " + message);

        internal static void Write(string line)
        {
            lock (gate)
                File.AppendAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "appcenter.log"),
                    $"{DateTime.Now:O} {line}{Environment.NewLine}");
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorReport
    {
        public Exception Exception { get; set; }
    }

    public class ErrorAttachmentLog
    {
        public string FileName { get; private set; }

        /// <summary>The log names each attachment; its text is not kept.</summary>
        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName) =>
            new ErrorAttachmentLog { FileName = fileName };
    }

    public delegate bool ShouldProcessErrorReportCallback(ErrorReport report);
    public delegate IEnumerable<ErrorAttachmentLog> GetErrorAttachmentsCallback(ErrorReport report);

    public class Crashes
    {
        public static ShouldProcessErrorReportCallback ShouldProcessErrorReport;
        public static GetErrorAttachmentsCallback GetErrorAttachments;

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            var report = new ErrorReport { Exception = exception };
            if (ShouldProcessErrorReport != null && !ShouldProcessErrorReport(report)) return;
            var attached = attachments.Concat(GetErrorAttachments?.Invoke(report) ?? Enumerable.Empty<ErrorAttachmentLog>());
            AppCenterLog.Write($"error {exception.GetType().Name}: {exception.Message} " +
                string.Join(" ", (properties ?? new Dictionary<string, string>()).Select(p => $"{p.Key}={p.Value}")) +
                string.Concat(attached.Select(a => $" [{a.FileName}]")));
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) =>
            AppCenterLog.Write($"event {name} " + string.Join(" ", (properties ?? new Dictionary<string, string>()).Select(p => $"{p.Key}={p.Value}")));
    }
}
