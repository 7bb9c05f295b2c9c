using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalroLix.DataSources;
using AndroidStandIn;
using SharedClasses.Model;
using SharedClasses.Services;
using Xunit;

namespace CalroLix.Tests
{
    /// <summary>J8 printer list, J9 add a printer, J10 edit/save/test/delete, J11 Brother settings, J12 reset printer.</summary>
    public class PrinterJobTests : PhoneTest
    {
        private const string BrotherMac = "00:11:22:33:44:66";

        private static PhoneSettings WithBrother(bool paired) => TestPhone.Settings(new List<PrinterSettings>
        {
            new PrinterSettings { Name = "ZQ310", Mac = TestPhone.PrinterMac },
            new PrinterSettings { Name = "TD-2120N", Mac = BrotherMac, Paired = paired },
        });

        /// <summary>Logs in with the Zebra printer, then saves the paired Brother printer as the active one.</summary>
        private static void SaveBrother(PhoneProcess phone)
        {
            phone.LogInWithPrinter();
            phone.Tap("cogblue");
            phone.Tap("print Printer Settings");
            phone.Tap("+BACK");
            phone.Tap("TD-2120N");
            phone.Tap("Save");
            // The save checks the printer's media settings, then reboots it.
            phone.WaitForCapture("~JR", BrotherMac);
            phone.WaitFor("printsettings TD-2120N");
        }

        [Fact]
        public void DemoPrinterIsOfferedOnlyToInternalAccounts()
        {
            using var cloud = new CloudJobTests.Cloud();
            using (var kitchen = new PhoneProcess(cloud.Server))
            {
                Assert.DoesNotContain("Demo", kitchen.LogIn("KITCHEN1", "chef", "soup123"));
            }
            using var cafe = new PhoneProcess(cloud.Server);
            cafe.LogIn("CAFE2", "barista", "latte9");

            cafe.Tap("Demo");
            cafe.OpenLabel("LEMONADE");
            cafe.Do("type 9 PC");
            cafe.Do("tap 6");

            Assert.Contains("Flex Demo Label Printing", cafe.WaitFor("Flex Demo Label Printing"));
            cafe.Do("answer Ok");
            cafe.WaitFor("== LabelPage");
            using var db = cafe.Database();
            Assert.Equal("Demo", db.Table<PrinterSetup>().Single(p => p.IsActive == 1).PrinterName);
            Assert.Equal("LEMONADE", db.Table<LabelHistory>().Single().PrimaryDescription.ToUpperInvariant());
        }

        [Fact]
        public void DiscoveredPrinterIsPairedThenOpensInTheEditor()
        {
            using var cloud = new CloudJobTests.Cloud();
            using var phone = new PhoneProcess(cloud.Server, WithBrother(paired: false));
            phone.LogIn("KITCHEN1", "chef", "soup123");
            phone.Tap("+BACK");
            Assert.DoesNotContain("TD-2120N", phone.WaitFor("ZQ310"));

            phone.Tap("TD-2120N");
            phone.Tap("Refresh");
            phone.WaitFor("Select from available printers");
            Assert.Matches(@"TD-2120N[^\n]*\n[^\n]*Select from available", phone.Screen);
            phone.Tap("TD-2120N");

            Assert.Contains("Brother 2 inch", phone.WaitFor("== EditPrinterPage"));
        }

        [Fact]
        public void BrotherPrinterIsCheckedAndRebootedOnSaveThenTestedAndDeleted()
        {
            using var cloud = new CloudJobTests.Cloud();
            using var phone = new PhoneProcess(cloud.Server, WithBrother(paired: true));
            SaveBrother(phone);
            Assert.Equal("^XA^HH^XZ\r\n~JR\r\n", phone.WaitForCapture("~JR", BrotherMac));
            // Labels go to the printer saved last.
            phone.Tap("home");
            phone.OpenLabel("CHICKEN SOUP");
            phone.Do("type 9 PC");
            phone.Do("tap 6");
            Assert.Contains("^FDCHICKEN SOUP^FS", phone.WaitForCapture("CHICKEN SOUP", BrotherMac));
            phone.Tap("cogwhite");
            phone.Tap("print Printer Settings");
            phone.Tap("printsettings TD-2120N");

            phone.Tap("Test");
            Assert.Contains("^PQ1^XZ", phone.WaitForCapture("^PQ1^XZ", BrotherMac));
            phone.Tap("Delete Printer");
            phone.Tap("Yes, Delete");

            Assert.Contains("+BACK", phone.WaitFor("== LinkedPrinterPage"));
            using var db = phone.Database();
            Assert.Equal("ZQ310", db.Table<PrinterSetup>().Single().PrinterName);
            Assert.Empty(db.Table<PrinterConfigSetup>().Where(c => c.MacAddress == BrotherMac).ToList());
        }

        [Fact]
        public void BrotherSettingsDownloadTheFilesAndSendThem()
        {
            using var cloud = new CloudJobTests.Cloud();
            using var phone = new PhoneProcess(cloud.Server, WithBrother(paired: true));
            SaveBrother(phone);
            phone.Tap("cogwhite");
            phone.Tap("Brother printer settings");

            phone.Tap("Download Brother files");
            Assert.Contains("1 of 3: 36 bytes. 2 of 3: 5 bytes. 3 of 3: 20 bytes.", phone.WaitFor("3 of 3"));
            phone.Tap("Send Config file to printer");
            phone.WaitFor("Reboot Command sent");
            phone.Tap("Send Zebra file to printer");

            var capture = phone.WaitForCapture("^JUF", BrotherMac);
            Assert.Contains("Bratero config v3\r\n^XA^MNW^MD15^XZ\r\n~JR\r\n^XA^JUF^MNY^MD8^XZ", capture);
        }

        [Fact]
        public void ResetPrinterSendsTheConfig()
        {
            using var cloud = new CloudJobTests.Cloud();
            using var phone = new PhoneProcess(cloud.Server, WithBrother(paired: true));
            SaveBrother(phone);
            phone.Tap("cogwhite");
            phone.Tap("General Maintenance");
            phone.Tap("print This will completely");
            phone.Tap("Reset Printer");
            phone.Tap("Yes");

            Assert.Contains("Bratero config v3\r\n^XA^MNW^XZ", phone.WaitForCapture("^MNW", BrotherMac));
            Assert.Contains("== ResetPrinterPage", phone.WaitFor("== ResetPrinterPage"));
            using var db = phone.Database();
            Assert.Equal("3", db.ExecuteScalar<string>("select ConfigVersion from PrinterConfigSetup where MacAddress = ?", BrotherMac));
        }

        [Fact]
        public async Task StoredPrintersAreReplacedAndABrotherFirmwareVersionIsRead()
        {
            TestPhone.Start();
            var printer = new PrinterSetup { PrinterSetupId = 7, FriendlyName = "ZQ310", MacAddress = TestPhone.PrinterMac };
            PrinterSetupDataSource.InsertPrinter(new List<PrinterSetup> { printer });
            printer.FriendlyName = "Front counter";
            PrinterSetupDataSource.InsertPrinter(new List<PrinterSetup> { printer });

            Assert.Equal("Front counter", (await PrinterSetupDataSource.GetPrinterSetupAsync()).Single().FriendlyName);
            var version = await PrinterConfigurationServices.Instance.GetPrinterFirmwareVersion("1 = TD_PROGRAM_VERSION = V2.3.2");
            Assert.Equal("2.3.2", version.FirmwareVersion);
        }
    }
}
