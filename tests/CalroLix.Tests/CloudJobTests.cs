using System;
using System.Linq;
using System.Threading.Tasks;
using CalroLix.DataSources;
using CalroLix.Pages;
using SharedClasses;
using SharedClasses.DataSources;
using SharedClasses.Model;
using Xunit;

namespace CalroLix.Tests
{
    /// <summary>J2 choose location, J3 log in, J4 sync, J19 log out, from the app's start against the cloud stand-in.</summary>
    public class CloudJobTests
    {
        [Fact]
        public async Task LocationCodeIsCheckedByTheCloud()
        {
            using var cloud = new Disposer(TestPhone.StartCloud());
            var phone = TestPhone.Start();

            phone.Do("type 1 NOWHERE");
            var screen = phone.Do("tap 3");
            Assert.Contains("invalid location code", phone.WaitFor("invalid location code"));
            phone.Do("answer OK");

            phone.Do("type 1 kitchen1");
            phone.Do("tap 3");

            Assert.Contains("LoginPage", phone.WaitFor("LoginPage"));
            Assert.Equal("KITCHEN1", Xamarin.Essentials.Preferences.Get("LocationCode", ""));
            Assert.True((await DBManager.Instance.GetAllTableDataAsync<Settings>()).Single().DisplaySecondaryDescription);
        }

        [Fact]
        public void WrongPasswordIsRefusedAndTheRightOneLogsIn()
        {
            using var cloud = new Disposer(TestPhone.StartCloud());
            var phone = TestPhone.Start();
            phone.Do("type 1 KITCHEN1");
            phone.Do("tap 3");
            phone.WaitFor("LoginPage");

            phone.Do("type 1 chef");
            phone.Do("type 2 stew");
            phone.Do("tap 3");
            Assert.Contains("invalid Username or Password", phone.WaitFor("invalid Username"));
            phone.Do("answer OK");
            phone.Do("type 2 soup123");
            phone.Do("tap 3");

            Assert.Contains("LinkedPrinterPage", phone.WaitFor("LinkedPrinterPage"));
            Assert.Equal("chef", new LoginDataSource().GetUserLogin("chef").Username);
        }

        [Fact]
        public async Task SyncUploadsHistoryThenStoresTheLocationsLists()
        {
            using var cloud = new Disposer(TestPhone.StartCloud());
            var phone = TestPhone.Start();
            await DBManager.Instance.SaveAsync(new LabelHistory { PrimaryDescription = "Yesterday's soup", LocationCode = "KITCHEN1", ExpDate = DateTime.Now.AddDays(2), PrintDateTimestamp = DateTimeOffset.Now.ToUnixTimeSeconds(), Qty = 1 });

            TestPhone.LogIn(phone, "KITCHEN1", "chef", "soup123");

            Assert.Contains(cloud.Server.Rows("labelHistory"), r => (string)r["PrimaryDescription"] == "Yesterday's soup");
            Assert.NotEqual(1, (await DBManager.Instance.GetAllTableDataAsync<LabelHistory>()).Single().UploadDate.Year);
            var items = await DBManager.Instance.GetAllTableDataAsync<FoodItem>();
            Assert.Equal(new[] { 1000, 1001, 1002 }, items.Select(i => i.FoodItemId).OrderBy(i => i));
            Assert.Equal(3, (await DBManager.Instance.GetAllTableDataAsync<FoodItemPrep>()).Count);
            Assert.Equal(9, (await DBManager.Instance.GetAllTableDataAsync<LabelElement>()).Count);
        }

        [Fact]
        public void LogoutReturnsToLogin()
        {
            using var cloud = new Disposer(TestPhone.StartCloud());
            var phone = TestPhone.Start();
            TestPhone.LogIn(phone, "CAFE2", "barista", "latte9");
            phone.Do("tap 4");
            Assert.Contains("MainPage", phone.WaitFor("MainPage"));
            phone.Do("tap 4");
            phone.WaitFor("SettingsPage");

            phone.Do("tap 11");
            phone.Do("answer LOGOUT");

            Assert.IsType<LoginPage>(phone.CurrentPage);
            Assert.Equal("false", UserInfoDataSource.GetUserInfo("OfflineMode")?.Value ?? "false");
        }

        /// <summary>Stops the cloud stand-in at the end of a test.</summary>
        private sealed class Disposer : IDisposable
        {
            public Disposer(CloudService.CloudServer server) => Server = server;

            public CloudService.CloudServer Server { get; }

            public void Dispose() => Server.StopAsync().GetAwaiter().GetResult();
        }
    }
}
