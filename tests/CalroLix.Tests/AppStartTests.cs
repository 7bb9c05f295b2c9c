using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using AndroidStandIn;
using CalroLix.Interfaces;
using CalroLix.Pages;
using SharedClasses.Model;
using SharedClasses.Utilities;
using Xamarin.Forms;
using Xunit;

namespace CalroLix.Tests
{
    public class AppStartTests : PhoneTest
    {
        [Fact]
        public void AppStartsOnLocationPageThenOnLoginPageOnceALocationIsStored()
        {
            var settings = TestPhone.Settings();
            var phone = TestPhone.Start(settings);

            Assert.IsType<LocationPage>(phone.CurrentPage);

            Xamarin.Essentials.Preferences.Set("LocationCode", "LOC1");
            phone = TestPhone.Start(settings);

            Assert.IsType<LoginPage>(phone.CurrentPage);
        }

        [Fact]
        public void EveryMappedViewModelOpensItsPage()
        {
            TestPhone.Start();
            var navService = (XamarinFormsNavService)DependencyService.Get<INavService>();
            var map = (IDictionary<Type, Type>)typeof(XamarinFormsNavService).GetField("_map", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(navService);

            Assert.Equal(23, map.Count);
            foreach (var page in map.Values)
            {
                Phone.Run(() => Assert.IsAssignableFrom<Page>(Activator.CreateInstance(page)));
            }
        }

        [Fact]
        public async Task PrintReachesThePrinterExactly()
        {
            var phone = TestPhone.Start();
            const string zpl = "^XA^FO10,10^A0N,30,30^FDChicken soup^FS^PQ1^XZ";

            await DependencyService.Get<IBluetoothCall>().Print(zpl, new PrinterSetup { PrinterName = "ZQ310", MacAddress = TestPhone.PrinterMac }, false);

            var capture = Path.Combine(Phone.Settings.CaptureFolder, TestPhone.PrinterMac.Replace(':', '-') + ".prn");
            Assert.Equal(zpl, File.ReadAllText(capture, Encoding.UTF8));
        }

        [Fact]
        public void AnAppStoppedForMoreThanFourHoursCountsAsExpiredWhenItStartsAgain()
        {
            TestPhone.Start();
            TimerManager.Instance.StopTimerActivities();
            Xamarin.Essentials.Preferences.Set("StoppedTimerTime", DateTime.Now.AddHours(-28));

            TimerManager.Instance.StartTimerActivities();

            Assert.True(TimerManager.Instance.HasTimeExpired);
            TimerManager.Instance.StopTimerActivities();
        }
    }
}
