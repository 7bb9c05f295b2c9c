using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Text.Json.Nodes;
using SharedClasses;
using SharedClasses.DataSources;
using SharedClasses.RestLayer;
using SharedClasses.Model;
using Xunit;

namespace CalroLix.Tests
{
    /// <summary>J2 choose location, J3 log in, J4 sync, J19 log out, from the app's start against the cloud stand-in.</summary>
    public class CloudJobTests : PhoneTest
    {
        [Fact]
        public void LocationCodeIsCheckedByTheCloud()
        {
            using var cloud = new Cloud();
            using var phone = new PhoneProcess(cloud.Server);

            phone.Type("Location Code", "NOWHERE");
            phone.Tap("Sync & Close");
            Assert.Contains("invalid location code", phone.WaitFor("invalid location code"));
            phone.Do("answer OK");

            phone.Type("Location Code", "kitchen1");
            phone.Tap("Sync & Close");

            Assert.Contains("== LoginPage", phone.WaitFor("== LoginPage"));
            Assert.Contains("\"LocationCode\": \"KITCHEN1\"", File.ReadAllText(Path.Combine(phone.Settings.DataFolder, "preferences.json")));
            using var db = phone.Database();
            Assert.True(db.Table<Settings>().Single().DisplaySecondaryDescription);
        }

        [Fact]
        public void WrongPasswordIsRefusedAndTheRightOneLogsIn()
        {
            using var cloud = new Cloud();
            using var phone = new PhoneProcess(cloud.Server);
            phone.Type("Location Code", "KITCHEN1");
            phone.Tap("Sync & Close");

            phone.Type("Username", "chef");
            phone.Type("Password", "stew");
            phone.Tap("Execute Login");
            Assert.Contains("invalid Username or Password", phone.WaitFor("invalid Username"));
            phone.Do("answer OK");
            phone.Type("Password", "soup123");
            phone.Tap("Execute Login");

            Assert.Contains("== LinkedPrinterPage", phone.WaitFor("== LinkedPrinterPage"));
            using var db = phone.Database();
            Assert.Equal("chef", db.Table<UserLogin>().Single().Username);
        }

        [Fact]
        public void SyncUploadsHistoryThenStoresTheLocationsLists()
        {
            using var cloud = new Cloud();
            using var phone = new PhoneProcess(cloud.Server);
            using (var db = phone.Database())
            {
                db.CreateTable<LabelHistory>();
                db.Insert(new LabelHistory { PrimaryDescription = "Yesterday's soup", LocationCode = "KITCHEN1", ExpDate = DateTime.Now.AddDays(2), PrintDateTimestamp = DateTimeOffset.Now.ToUnixTimeSeconds(), Qty = 1 });
            }

            phone.LogIn("KITCHEN1", "chef", "soup123");

            Assert.Contains(cloud.Server.Rows("labelHistory"), r => (string)r["PrimaryDescription"] == "Yesterday's soup");
            using var synced = phone.Database();
            Assert.NotEqual(1, synced.Table<LabelHistory>().Single().UploadDate.Year);
            Assert.Equal(new[] { 1000, 1001, 1002 }, synced.Table<FoodItem>().ToList().Select(i => i.FoodItemId).OrderBy(i => i));
            Assert.Equal(3, synced.Table<FoodItemPrep>().Count());
            Assert.Equal(9, synced.Table<LabelElement>().Count());
        }

        [Fact]
        public void LogoutReturnsToLogin()
        {
            using var cloud = new Cloud();
            using var phone = new PhoneProcess(cloud.Server);
            phone.LogIn("CAFE2", "barista", "latte9");
            phone.Tap("Demo");
            phone.Tap("cogblue");

            phone.Tap("Logout");
            phone.WaitFor("LOGOUT");
            phone.Do("answer LOGOUT");

            Assert.Contains("== LoginPage", phone.WaitFor("== LoginPage"));
        }

        [Fact]
        public async Task ALoginRefusedOnceIsSentAgainAndLogsIn()
        {
            using var cloud = new Cloud();
            Environment.SetEnvironmentVariable("CALROLIX_API_URL", cloud.Server.Url + "/api/");
            try
            {
                var refusedOnce = new RefusedOnce();
                var user = await new LoginRestService(new HttpClient(refusedOnce)).ExecuteLogin(new AuthUser { Username = "chef", Password = "soup123", LocationCode = "KITCHEN1" });

                Assert.NotNull(user);
                Assert.Equal(2, refusedOnce.Sent);
            }
            finally
            {
                Environment.SetEnvironmentVariable("CALROLIX_API_URL", null);
            }
        }

        /// <summary>Answers the first request with 511, as for an expired token; hands the others to the cloud.</summary>
        private sealed class RefusedOnce : DelegatingHandler
        {
            public RefusedOnce() : base(new HttpClientHandler()) { }

            public int Sent { get; private set; }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
                ++Sent == 1 ? Task.FromResult(new HttpResponseMessage(HttpStatusCode.NetworkAuthenticationRequired)) : base.SendAsync(request, cancellationToken);
        }

        [Fact]
        public async Task AFailedSaveCountsNoRows()
        {
            TestPhone.Start();
            Assert.Equal(1, await DBManager.Instance.SaveAsync(new DatabaseVersion { Key = 5, Version = 1 }));

            // The same key again breaks the table's key: nothing is saved.
            Assert.Equal(0, await DBManager.Instance.SaveAllAsync(new List<DatabaseVersion> { new DatabaseVersion { Key = 5, Version = 2 } }));
        }

        /// <summary>The cloud stand-in on a free 127.0.0.1 port with a fresh store, stopped at the end of a test.</summary>
        internal sealed class Cloud : IDisposable
        {
            public Cloud(string url = "http://127.0.0.1:0", string store = null) =>
                Server = CloudService.CloudServer.Start(url, store ?? TestPhone.Folder());

            public CloudService.CloudServer Server { get; }

            /// <summary>The uploaded label history, once it holds the row with this description or after 10 seconds.</summary>
            public List<JsonObject> UploadedHistory(string description)
            {
                for (int i = 0; i < 50 && !Server.Rows("labelHistory").Any(r => (string)r["PrimaryDescription"] == description); i++) System.Threading.Thread.Sleep(200);
                return Server.Rows("labelHistory");
            }

            public void Dispose() => Server.StopAsync().GetAwaiter().GetResult();
        }
    }
}
