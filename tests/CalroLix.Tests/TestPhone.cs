using System;
using System.Collections.Generic;
using System.IO;
using AndroidStandIn;
using Xunit;

// The app is one process-wide phone: its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CalroLix.Tests
{
    /// <summary>Starts the app on the phone stand-in with a fresh data folder.</summary>
    public static class TestPhone
    {
        /// <summary>The phone stand-in's default printer, a paired ZQ310.</summary>
        public const string PrinterMac = "00:11:22:33:44:55";

        private static readonly List<string> folders = new List<string>();

        /// <summary>A new folder under the temp path, removed when the test ends.</summary>
        public static string Folder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "calrolix-tests", Guid.NewGuid().ToString("N"));
            folders.Add(folder);
            return folder;
        }

        public static PhoneSettings Settings(List<PrinterSettings> printers = null)
        {
            var folder = Folder();
            var settings = new PhoneSettings { DataFolder = folder, CaptureFolder = Path.Combine(folder, "printers") };
            if (printers != null) settings.Printers = printers;
            return settings;
        }

        public static PhoneScreen Start(PhoneSettings settings = null) => PhoneScreen.Start(settings ?? Settings());

        /// <summary>Removes the folders the test made.</summary>
        public static void RemoveFolders()
        {
            foreach (var folder in folders)
            {
                try
                {
                    if (Directory.Exists(folder)) Directory.Delete(folder, true);
                }
                catch (IOException)
                {
                    // A phone still shutting down can write into the folder while it goes; it is
                    // then left behind rather than failing the test.
                }
            }
            folders.Clear();
        }
    }

    /// <summary>A test class whose tests start the phone or the cloud: each test removes its folders when it ends.</summary>
    public abstract class PhoneTest : IDisposable
    {
        public void Dispose() => TestPhone.RemoveFolders();
    }
}
