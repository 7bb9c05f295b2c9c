using System;
using CalroLix.Interfaces;
using CalroLix.LiteViews;
using CalroLix.Pages;
using CalroLix.ViewModel;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using SharedClasses.DataSources;
using SharedClasses.Utilities;
using SharedClasses.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace CalroLix
{
    /// <summary>
    /// The application: registers the services and the view model to page map, prepares the
    /// database, shows the first page and runs the background timers while in the foreground.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Phones with at most this much RAM (in GiB, as MainActivity measures it) get the Lite
        /// label, reprint and batch detail pages.
        /// </summary>
        public const double LowRamSizeInGigabytes = 2;

        public static int ScreenWidth { get; set; }
        public static int ScreenHeight { get; set; }
        public static double RamSize { get; set; }
        public static bool isDialogOpen { get; set; }
        /// <summary>Height of the top safe area; 0 on Android.</summary>
        public static double TopSafeArea { get; set; }

        public App()
        {
            InitializeComponent();
            IocServiceProvider.RegisterIocServices();

            var navService = new XamarinFormsNavService();
            DependencyService.RegisterSingleton<INavService>(navService);
            bool lowRam = RamSize > 0 && RamSize <= LowRamSizeInGigabytes;
            navService.RegisterViewMaping<LocationPageViewModel>(typeof(LocationPageViewModel), typeof(LocationPage));
            navService.RegisterViewMaping<LoginPageViewModel>(typeof(LoginPageViewModel), typeof(LoginPage));
            navService.RegisterViewMaping<WebServiceData>(typeof(WebServiceData), typeof(SyncPage));
            navService.RegisterViewMaping<MainPageViewModel>(typeof(MainPageViewModel), typeof(MainPage));
            navService.RegisterViewMaping<LabelViewModel>(typeof(LabelViewModel), lowRam ? typeof(LiteLabelView) : typeof(LabelPage));
            navService.RegisterViewMaping<CategoryViewModel>(typeof(CategoryViewModel), typeof(CategoryPage));
            navService.RegisterViewMaping<BatchViewModel>(typeof(BatchViewModel), typeof(BatchPage));
            navService.RegisterViewMaping<BatchDetailViewModel>(typeof(BatchDetailViewModel), lowRam ? typeof(LiteBatchDetailView) : typeof(BatchDetailPage));
            navService.RegisterViewMaping<ReprintAllViewModel>(typeof(ReprintAllViewModel), lowRam ? typeof(LiteReprintView) : typeof(ReprintListPage));
            navService.RegisterViewMaping<CategoryReprintViewModel>(typeof(CategoryReprintViewModel), typeof(CategoryReprintPage));
            navService.RegisterViewMaping<ReprintInstanceViewModel>(typeof(ReprintInstanceViewModel), typeof(ReprintInstanceListPage));
            navService.RegisterViewMaping<ReprintViewModel>(typeof(ReprintViewModel), typeof(ReprintPage));
            navService.RegisterViewMaping<SettingsViewModel>(typeof(SettingsViewModel), typeof(SettingsPage));
            navService.RegisterViewMaping<LinkedPrinterViewModel>(typeof(LinkedPrinterViewModel), typeof(LinkedPrinterPage));
            navService.RegisterViewMaping<AddPrinterPage1ViewModel>(typeof(AddPrinterPage1ViewModel), typeof(AddPrinterPage1));
            navService.RegisterViewMaping<EditPrinterViewModel>(typeof(EditPrinterViewModel), typeof(EditPrinterPage));
            navService.RegisterViewMaping<FoodItemListViewModel>(typeof(FoodItemListViewModel), typeof(FoodItemListPage));
            navService.RegisterViewMaping<AboutPageViewModel>(typeof(AboutPageViewModel), typeof(AboutPage));
            navService.RegisterViewMaping<HelpPageViewModel>(typeof(HelpPageViewModel), typeof(HelpPage));
            navService.RegisterViewMaping<AppMaintenanceViewModel>(typeof(AppMaintenanceViewModel), typeof(AppMaintenance));
            navService.RegisterViewMaping<ResetPrinterViewModel>(typeof(ResetPrinterViewModel), typeof(ResetPrinterPage));
            navService.RegisterViewMaping<BrotherSettingsViewModel>(typeof(BrotherSettingsViewModel), typeof(BrotherSettingsPage));
            navService.RegisterViewMaping<PrompPresViewModel>(typeof(PrompPresViewModel), typeof(PrompPresPage));

            DBManager.Instance.InitializedDB();
            DatabaseMigration.Instance.InitializeOrMigrate();

            AppSettings.LocationCode = Preferences.Get("LocationCode", "");
            _ = string.IsNullOrEmpty(AppSettings.LocationCode)
                ? navService.SetMainPage<LocationPageViewModel>()
                : navService.SetMainPage<LoginPageViewModel>();

            var crashReporting = new CrashReporting();
            Crashes.ShouldProcessErrorReport = crashReporting.ShouldProcess;
            Crashes.GetErrorAttachments = crashReporting.GetErrorAttachmentsCallback;
            AppCenter.Start("android=00000000-0000-0000-0000-000000000000", typeof(Analytics), typeof(Crashes));
        }

        protected override void OnStart() => StartTimers();

        protected override void OnResume() => StartTimers();

        protected override void OnSleep() => TimerManager.Instance.StopTimerActivities();

        private static void StartTimers()
        {
            TimerManager.Instance.RegisterTimerActivity(new AutoLogoutTimerActivity());
            TimerManager.Instance.RegisterTimerActivity(new DataSyncTimerActivity());
            TimerManager.Instance.StartTimerActivities();
        }
    }
}
