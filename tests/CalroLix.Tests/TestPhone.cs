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
        public const string PrinterMac = "00:11:22:33:44:55";

        public static PhoneSettings Settings(List<PrinterSettings> printers = null) => new PhoneSettings
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "calrolix-tests", Guid.NewGuid().ToString("N")),
            CaptureFolder = Path.Combine(Path.GetTempPath(), "calrolix-tests", Guid.NewGuid().ToString("N"), "printers"),
            Printers = printers ?? new List<PrinterSettings> { new PrinterSettings { Name = "ZQ310", Mac = PrinterMac } },
        };

        public static PhoneScreen Start(PhoneSettings settings = null) => PhoneScreen.Start(settings ?? Settings());
    }
}
