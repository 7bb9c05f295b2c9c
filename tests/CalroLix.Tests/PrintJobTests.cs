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
    public class PrintJobTests
    {
        [Fact]
        public void PrintAFoodLabel()
        {
            using var cloud = new CloudJobTests.Cloud();
            using var phone = new PhoneProcess(cloud.Server);
            phone.LogInWithPrinter();

            var zpl = PrintChickenSoup(phone, "2");

            Assert.Contains("^FDCHICKEN SOUP^FS", zpl);
            Assert.Contains("USE BY^FS^FO110,95^A0N,22,22^FH^FD" + DateTime.Now.AddDays(3).ToString("MM/dd/yy"), zpl);
            Assert.Contains("^FDPC^FS", zpl);
            Assert.Contains("^PQ2^", zpl);
            Assert.Contains("~DGR:DOW.GRF,2040,51,", zpl);
            Assert.Contains("^XGR:DOW.GRF,1,1^FS", zpl);
            Assert.DoesNotContain("[*REPRINT*]", zpl);
            using var db = phone.Database();
            Assert.Equal("CHICKEN SOUP", db.Table<LabelHistory>().Single().PrimaryDescription.ToUpperInvariant());
        }

        /// <summary>Labels, Chicken Soup, initials PC, the count, print; returns what the printer received.</summary>
        private static string PrintChickenSoup(PhoneProcess phone, string count)
        {
            phone.Tap("Labels");
            phone.Tap("CHICKEN SOUP");
            phone.WaitFor("Initials");
            phone.Do("type 9 PC");
            phone.Type("0", count);
            // The first tap on a Zebra printer starts its silent reset; the second prints.
            phone.Do("tap 6");
            phone.Do("tap 6");
            var zpl = phone.WaitForCapture("^XZ");
            phone.WaitFor("== LabelPage");
            return zpl;
        }

        [Fact]
        public void RequiredPromptLeftEmptyStopsThePrint()
        {
            using var cloud = new CloudJobTests.Cloud();
            using var phone = new PhoneProcess(cloud.Server);
            phone.LogInWithPrinter();
            phone.Tap("Labels");
            phone.Tap("CHICKEN SOUP");
            phone.WaitFor("Initials");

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
        }

        [Fact]
        public void ReprintFromHistory()
        {
            using var cloud = new CloudJobTests.Cloud();
            using var phone = new PhoneProcess(cloud.Server);
            phone.LogInWithPrinter();
            PrintChickenSoup(phone, "1");
            phone.Tap("home");
            phone.Tap("Reprint");
            phone.Tap("All Categories");
            phone.Tap("Soups");
            phone.Tap("CHICKEN SOUP");
            phone.WaitFor("== ReprintPage");
            phone.Do("type 5 3");
            phone.Do("tap 8");

            var reprint = phone.WaitForCapture("[*REPRINT*]").Split("^XA").Last();
            Assert.Contains("^FD[*REPRINT*]^FS", reprint);
            Assert.Contains("^PQ3^", reprint);
        }

        [Fact]
        public async Task ExpiryFollowsHoursEndOfDayAndShifts()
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
            Assert.Equal(new[] { 6, 14, 22, 30 }.Select(h => DateTime.Today.AddHours(h)).First(t => t > now), shift);
        }

        private static async Task<DateTime> Expiry(int foodItemId)
        {
            var label = new BuildLabel();
            await label.CreateLabelPreview(new FoodItemsDisplay { FoodItemId = foodItemId });
            return label.ExpDate;
        }
    }
}
