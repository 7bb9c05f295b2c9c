using System;
using System.Linq;
using SharedClasses;
using SharedClasses.Model;
using Xunit;

namespace CalroLix.Tests
{
    /// <summary>J13 reset the app, J14 settings hub, J15 food item lists, J16 prompt preservation, J17 about, J18 help, J20 timers, J21 header icons.</summary>
    public class AppJobTests : PhoneTest
    {
        [Fact]
        public void ResetFlexUploadsHistoryEmptiesTheTablesAndAsksForALocation()
        {
            using var cloud = new CloudJobTests.Cloud();
            using var phone = new PhoneProcess(cloud.Server);
            phone.LogInWithPrinter();
            phone.AddLabelHistory("Last soup");
            phone.Tap("cogblue");
            phone.Tap("General Maintenance");

            phone.Tap("Reset Goto Login");
            phone.Tap("Yes, Reset Flex");

            Assert.Contains("== LocationPage", phone.WaitFor("== LocationPage"));
            Assert.Contains(cloud.Server.Rows("labelHistory"), r => (string)r["PrimaryDescription"] == "Last soup");
            using var reset = phone.Database();
            Assert.Empty(reset.Table<FoodItem>().ToList());
            Assert.Empty(reset.Table<PrinterSetup>().ToList());
        }

        [Fact]
        public void LoggingInAsResetFlexResetsTheApp()
        {
            using var cloud = new CloudJobTests.Cloud();
            using var phone = new PhoneProcess(cloud.Server);
            phone.LogIn("KITCHEN1", "chef", "soup123");
            phone.Do("sleep");
            using var again = new PhoneProcess(cloud.Server, phone.Settings);
            again.Type("Username", "ResetFlex");
            again.Tap("Execute Login");

            Assert.Contains("== LocationPage", again.WaitFor("== LocationPage"));
            using var db = again.Database();
            Assert.Empty(db.Table<FoodItem>().ToList());
        }

        [Fact]
        public void SettingsTilesOpenTheirPages()
        {
            using var cloud = new CloudJobTests.Cloud();
            using var phone = new PhoneProcess(cloud.Server);
            phone.LogInWithPrinter();
            foreach (var (tile, page) in new[] { ("print Printer Settings", "LinkedPrinterPage"), ("About", "AboutPage"), ("Preservation", "PrompPresPage"), ("Food Item List", "FoodItemListPage"), ("General Maintenance", "AppMaintenance"), ("Brother printer settings", "BrotherSettingsPage") })
            {
                phone.Tap("cogblue");
                phone.Tap(tile);
                Assert.Contains("== " + page, phone.WaitFor("== " + page));
                phone.Tap("home");
                phone.WaitFor("== MainPage");
            }
        }

        [Fact]
        public void TurningAListOffTakesItsItemsOffTheLabels()
        {
            using var cloud = new CloudJobTests.Cloud();
            using var phone = new PhoneProcess(cloud.Server);
            phone.LogInWithPrinter();
            phone.Tap("cogblue");
            phone.Tap("Food Item List");

            phone.WaitFor("Hot Food");
            phone.Do("toggle 8");
            phone.Tap("home");
            phone.Tap("Labels");

            Assert.DoesNotContain("BEEF STEW", phone.WaitFor("CAESAR SALAD"));
        }

        [Fact]
        public void PromptTextsAreClearedOnceThePreservationTimeHasPassed()
        {
            using var cloud = new CloudJobTests.Cloud();
            using var phone = new PhoneProcess(cloud.Server);
            phone.LogInWithPrinter();
            phone.Tap("cogblue");
            phone.Tap("Preservation");
            phone.Do("type 7 45");
            using (var db = phone.Database())
                Assert.Equal("45", db.Table<UserInfo>().Single(u => u.Key == "Prompt Preservation").Value);
            phone.Tap("home");
            phone.OpenLabel("CHICKEN SOUP");
            phone.Do("type 9 PC");
            Assert.Contains("PC", PromptTexts(phone));

            phone.Do("wait 40");
            phone.Do("wait 40");

            Assert.Equal("", PromptTexts(phone));
        }

        private static string PromptTexts(PhoneProcess phone)
        {
            using var db = phone.Database();
            return db.Table<UserInfo>().Single(u => u.Key == "PromptFieldContent").Value;
        }

        [Fact]
        public void AboutShowsVersionLocationAndReleaseNotes()
        {
            using var cloud = new CloudJobTests.Cloud();
            using var phone = new PhoneProcess(cloud.Server);
            phone.LogInWithPrinter();
            phone.Tap("cogblue");
            phone.Tap("About");

            var screen = phone.WaitFor("Labels, batches and reprints");
            Assert.Contains("Main Kitchen\nKITCHEN1", screen);
            Assert.Contains("\n1.0\n", screen);
        }

        [Fact]
        public void HelpOpensTheSupportSite()
        {
            using var cloud = new CloudJobTests.Cloud();
            using var phone = new PhoneProcess(cloud.Server);
            phone.LogInWithPrinter();
            phone.Tap("helpblue");

            Assert.Contains("open https://vendor-support.example/flexsupport", phone.Tap("Website"));
        }

        [Fact]
        public void OnResumeHistoryIsUploadedAndAnExpiredSessionLogsOut()
        {
            var cloud = new CloudJobTests.Cloud();
            using var phone = new PhoneProcess(cloud.Server);
            phone.LogInWithPrinter();
            phone.AddLabelHistory("Noon soup");
            phone.Do("sleep");
            phone.Do("resume");
            Assert.Contains("== MainPage", phone.WaitFor("== MainPage"));
            Assert.Contains(cloud.UploadedHistory("Noon soup"), r => (string)r["PrimaryDescription"] == "Noon soup");

            // The service restarts and forgets its sessions.
            var url = cloud.Server.Url;
            cloud.Dispose();
            using var restarted = new CloudJobTests.Cloud(url, cloud.Server.StoreFolder);
            phone.AddLabelHistory("Late soup");
            phone.Do("sleep");
            phone.Do("resume");
            Assert.Contains("alert: Notice", phone.WaitFor("alert: Notice"));
            phone.Do("answer OK");

            Assert.Contains("== LoginPage", phone.WaitFor("== LoginPage"));
        }

        [Fact]
        public void HeaderIconsNavigate()
        {
            using var cloud = new CloudJobTests.Cloud();
            using var phone = new PhoneProcess(cloud.Server);
            phone.LogInWithPrinter();
            phone.Tap("Labels");
            phone.WaitFor("== LabelPage");

            phone.Tap("helpwhite");
            Assert.Contains("== HelpPage", phone.WaitFor("== HelpPage"));
            phone.Tap("cogblue");
            Assert.Contains("== SettingsPage", phone.WaitFor("== SettingsPage"));
            phone.Tap("home");
            Assert.Contains("== MainPage", phone.WaitFor("== MainPage"));
            phone.Tap("Batches");
            phone.Tap("chevron_back_wht");
            Assert.Contains("== MainPage", phone.WaitFor("== MainPage"));
            // Refresh syncs again, which uploads the label history first.
            phone.AddLabelHistory("Refresh soup");
            phone.Tap("refreshblue");
            Assert.Contains(cloud.UploadedHistory("Refresh soup"), r => (string)r["PrimaryDescription"] == "Refresh soup");
            Assert.Contains("== MainPage", phone.WaitFor("== MainPage"));
        }
    }
}
