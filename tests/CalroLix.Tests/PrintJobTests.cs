using System;
using System.Linq;
using System.Threading.Tasks;
using SharedClasses.DataSources;
using SharedClasses.Model;
using SharedClasses.ViewModel;
using Xunit;

namespace CalroLix.Tests
{
    /// <summary>J5 print a food label, J6 print a batch, J7 reprint, and the label rules they rest on.</summary>
    public class PrintJobTests : PhoneTest
    {
        [Fact]
        public void PrintAFoodLabel()
        {
            using var cloud = new CloudJobTests.Cloud();
            using var phone = new PhoneProcess(cloud.Server);
            phone.LogInWithPrinter();

            var zpl = PrintChickenSoup(phone, "2");

            Assert.Contains("^FDCHICKEN SOUP^FS", zpl);
            Assert.Contains("USE BY^FS^FO110,95^A0N,22,22^FD" + DateTime.Now.AddDays(3).ToString("MM/dd/yy"), zpl);
            // Typed text prints as typed: no field hex escape turns "_C" into a byte.
            Assert.Contains("^FO10,130^A0N,22,22^FDP_C^FS", zpl);
            Assert.Contains("^PQ2^", zpl);
            Assert.Contains("~DGR:DOW.GRF,2040,51,", zpl);
            Assert.Contains("^XGR:DOW.GRF,1,1^FS", zpl);
            Assert.DoesNotContain("[*REPRINT*]", zpl);
            using var db = phone.Database();
            Assert.Equal("CHICKEN SOUP", db.Table<LabelHistory>().Single().PrimaryDescription.ToUpperInvariant());
        }

        /// <summary>Labels, Chicken Soup, initials P_C, the count, print; returns what the printer received.</summary>
        private static string PrintChickenSoup(PhoneProcess phone, string count)
        {
            phone.OpenLabel("CHICKEN SOUP");
            phone.Do("type 9 P_C");
            phone.Type("0", count);
            // The first tap on a Zebra printer starts its silent reset; the second prints.
            phone.Do("tap 6");
            phone.Do("tap 6");
            var zpl = phone.WaitForCapture("^XZ");
            phone.WaitFor("Search Descriptions");
            return zpl;
        }

        [Fact]
        public void RequiredPromptLeftEmptyStopsThePrint()
        {
            using var cloud = new CloudJobTests.Cloud();
            using var phone = new PhoneProcess(cloud.Server);
            phone.LogInWithPrinter();
            phone.OpenLabel("CHICKEN SOUP");

            phone.Do("tap 6");
            phone.Do("tap 6");

            Assert.Equal("", phone.WaitForCapture("^XZ"));
        }

        [Fact]
        public void PrintABatch()
        {
            using var cloud = new CloudJobTests.Cloud();
            using var phone = new PhoneProcess(cloud.Server);
            phone.LogInWithPrinter();
            phone.Tap("Batches");
            phone.Tap("Morning soups");
            phone.WaitFor("Chicken Soup");
            phone.Do("type 9 AB");
            phone.Tap("PRINT");

            var labels = phone.WaitForCapture("^PQ2").Split("^XA").Skip(1).ToList();
            Assert.Equal(2, labels.Count);
            Assert.Contains(labels, l => l.Contains("^FDBeef Stew^FS") && l.Contains("^PQ1^") && l.Contains("^FD" + DateTime.Now.AddHours(8).ToString("MM/dd/yy HH:")));
            Assert.Contains(labels, l => l.Contains("^FDChicken Soup^FS") && l.Contains("^PQ2^"));

            // A second print logs its own prompts; each history row keeps its own label's expiry.
            phone.Tap("Morning soups");
            phone.WaitFor("Chicken Soup");
            phone.Do("type 9 CD");
            phone.Tap("PRINT");
            using var db = phone.Database();
            for (int i = 0; i < 100 && db.Table<LabelHistory>().Count() < 4; i++) System.Threading.Thread.Sleep(200);
            var rows = db.Table<LabelHistory>().ToList();
            Assert.Equal(new[] { "AB", "AB", "CD", "CD" }, rows.Select(r => r.Custom.Contains("CD") ? "CD" : "AB"));
            Assert.All(rows, r => Assert.Equal(r.PrimaryDescription == "Beef Stew", r.ExpDate < DateTime.Now.AddDays(1)));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ReprintFromHistory(bool lite)
        {
            var settings = TestPhone.Settings();
            // With 2 GiB or less the app shows its Lite pages, whose rows list each label printed.
            if (lite) settings.RamBytes = 2L << 30;
            using var cloud = new CloudJobTests.Cloud();
            using var phone = new PhoneProcess(cloud.Server, settings);
            phone.LogInWithPrinter();
            PrintChickenSoup(phone, "1");
            phone.Tap("home");
            phone.Tap("Reprint");
            if (lite)
            {
                phone.Tap(DateTime.Now.ToString("MMMM d"));
            }
            else
            {
                phone.Tap("All Categories");
                phone.Tap("Soups");
                phone.Tap("CHICKEN SOUP");
            }
            phone.WaitFor("== ReprintPage");
            phone.Do("type 5 3");
            phone.Do("tap 8");

            var reprint = phone.WaitForCapture("[*REPRINT*]").Split("^XA").Last();
            Assert.Contains("^FD[*REPRINT*]^FS", reprint);
            Assert.Contains("^PQ3^", reprint);
        }

        [Fact]
        public async Task ExpiryFollowsHoursEndOfDayAndShiftsOnAnyStoredLabelType()
        {
            var settings = TestPhone.Settings();
            using (var cloud = new CloudJobTests.Cloud())
            using (var phone = new PhoneProcess(cloud.Server, settings))
            {
                phone.LogInWithPrinter();
            }
            // The synced phone again, now with the app in this process.
            TestPhone.Start(settings);
            await DBManager.Instance.SaveAsync(new FoodItemPrep { PrepId = 9, FoodItemId = 2000, NumShifts = 1 });

            var hours = await Expiry(1001);
            var endOfDay = await Expiry(1002);
            var shift = await Expiry(2000);

            Assert.InRange(hours - DateTime.Now, TimeSpan.FromHours(7.9), TimeSpan.FromHours(8));
            Assert.Equal(DateTime.Today.AddDays(2).AddMilliseconds(-100), endOfDay);
            var now = DateTime.Now;
            // The night shift runs to the next first shift's start, 06:00:01.9 once past midnight.
            var end = new[] { 6, 14, 22, 30 }.Select(h => DateTime.Today.AddHours(h)).First(t => t > now);
            Assert.InRange(shift, end, end.AddSeconds(2));

            // Before the first shift's start the night shift, begun the day before, is current:
            // it ends at today's first shift start.
            await DBManager.Instance.ExecuteAsync("update ShiftScheduleItem set StartTime = ? || (6 + \"Order\")", "23:59:5");
            if (DateTime.Now.TimeOfDay < new TimeSpan(23, 59, 57))
                Assert.Equal(DateTime.Today.Add(new TimeSpan(23, 59, 57)), await Expiry(2000));

            // A printer's label type no longer stored gives the first stored one.
            await DBManager.Instance.ExecuteAsync("update PrinterSetup set LabelTypeId = 99");
            Assert.InRange(await Expiry(1001), now, now.AddHours(9));
        }

        private static async Task<DateTime> Expiry(int foodItemId)
        {
            var label = new BuildLabel();
            await label.CreateLabelPreview(new FoodItemsDisplay { FoodItemId = foodItemId });
            return label.ExpDate;
        }
    }
}
