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

        /// <summary>The cloud stand-in on a free 127.0.0.1 port with a fresh store, and the app's URL settings pointed at it.</summary>
        public static CloudService.CloudServer StartCloud()
        {
            var cloud = CloudService.CloudServer.Start("http://127.0.0.1:0", Path.Combine(Path.GetTempPath(), "calrolix-tests", Guid.NewGuid().ToString("N")));
            Environment.SetEnvironmentVariable("CALROLIX_API_URL", cloud.Url + "/api/");
            Environment.SetEnvironmentVariable("CALROLIX_FILES_URL", cloud.Url + "/printerconfigfiles/");
            return cloud;
        }

        /// <summary>From the first page: location code, user and password, then the sync that follows.</summary>
        public static string LogIn(PhoneScreen phone, string location, string user, string password)
        {
            phone.Do("type 1 " + location);
            phone.Do("tap 3");
            phone.WaitFor("LoginPage");
            phone.Do("type 1 " + user);
            phone.Do("type 2 " + password);
            phone.Do("tap 3");
            return phone.WaitFor("LinkedPrinterPage");
        }
    }
}
