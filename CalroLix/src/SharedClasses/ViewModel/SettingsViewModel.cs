/*
 * Backs the settings screen. The constructor builds one command per menu entry, and several of
 * them first check CanNavigate() before moving to another view model through NavService. Logout
 * runs a fixed sequence: confirmation, event tracking, an app-settings refresh, clearing offline
 * mode, and replacing the main page with the login page. IsBusy raises a property-change
 * notification on each set, so a bound view can reflect work while LoadRows runs.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using CalroLix.Interfaces;
using CalroLix.Pages;
using CalroLix.Properties;
using CalroLix.ViewModel;
using SharedClasses.Utilities;
using Microsoft.Extensions.DependencyInjection;
using CalroLix.DataSources;
using SharedClasses.Model;

namespace SharedClasses.ViewModel
{
    class SettingsViewModel : BaseViewModel
    {
        private bool isBusy;
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            // Raises the notification even when the value is unchanged, because no comparison is
            // made.
            set
            {
                isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        public SettingsViewModel()
        {
            SettingsSelectedColor = "#007AC9";

            //commands for the event raised

            PrinterSettingsCommand = new Xamarin.Forms.Command(async () =>
            {

                // Navigation happens only when CanNavigate() returns true; otherwise the tap does
                // nothing.
                if (CanNavigate())
                    await NavService.NavigateTo<LinkedPrinterViewModel>().ConfigureAwait(false);
            });

            FoodItemListCommand = new Xamarin.Forms.Command(async () =>
            {

                if (CanNavigate())
                    await NavService.NavigateTo<FoodItemListViewModel>().ConfigureAwait(false);
            });

            // This command and the Brother printer, maintenance and demo commands run without the
            // CanNavigate() check.
            PromptPreservCommand = new Xamarin.Forms.Command(async () =>
            {
                await NavService.NavigateTo<PrompPresViewModel>().ConfigureAwait(false);
            });

            ResetCommand = new Xamarin.Forms.Command(async () =>
            {
                if (CanNavigate())
                    await NavService.ModelPushAsync<ResetFlexPage, ResetFlexViewModel>(null, false).ConfigureAwait(false);
            });

            AboutCommand = new Xamarin.Forms.Command(async () =>
            {

                if (CanNavigate())
                    await NavService.NavigateTo<AboutPageViewModel>().ConfigureAwait(false);
            });

            LogoutCommand = new Xamarin.Forms.Command(async () =>
            {
                if (!CanNavigate())
                    return;
                // The confirm button text is the logout resource upper-cased with the invariant
                // culture, so its casing does not depend on the device language. A false result,
                // from CANCEL, ends the command here.
                var confirmLogoutMsg = await NavService.AlertAsync(AppResources.Logout_Flex_App, "", AppResources.logout_text.ToUpper(CultureInfo.InvariantCulture), "CANCEL")
                    .ConfigureAwait(false);
                if (!confirmLogoutMsg)
                    return;

                // TrackEvent.dictEvent is shared, so it is cleared first. Add throws when the key
                // already exists, so a second logout would otherwise fail on "Logout".
                TrackEvent.dictEvent.Clear();
                TrackEvent.dictEvent.Add("Logout", "Manual logout: " + DateTime.Now.ToString(CultureInfo.CurrentCulture));
                TrackEvent.TrackThisEvent(TrackEvent.dictEvent);

                var service = Utilities.IocServiceProvider.ServiceProvider.GetService<IAppSettingServices>();
                await service?.GetAppSettings();

                // Stores false for offline mode before the login page replaces the main page.
                UserInfoDataSource.UpdateUserInfo(new UserInfo { Key = "OfflineMode", Value = "false" });

                await NavService.SetMainPage<LoginPageViewModel>().ConfigureAwait(false);
            });

            LoadDemoCommand = new Xamarin.Forms.Command(async () =>
            {
                // Set here and again at the start of LoadRows; either way, the finally in LoadRows
                // sets it back to false.
                IsBusy = true;
                await LoadRows();
            });
            BrotherPrinterCommand = new Xamarin.Forms.Command(async () =>
            {
                await NavService.NavigateTo<BrotherSettingsViewModel>().ConfigureAwait(false);
            });
            MaintenanceCommand = new Xamarin.Forms.Command(async () =>
            {
                await NavService.NavigateTo<AppMaintenanceViewModel>().ConfigureAwait(false);
            });
        }

        public ICommand PrinterSettingsCommand { get; set; }
        public ICommand FoodItemListCommand { get; set; }
        public ICommand PromptPreservCommand { get; set; }
        public ICommand ResetCommand { get; set; }
        public ICommand AboutCommand { get; set; }
        public ICommand LogoutCommand { get; set; }

        public ICommand LoadDemoCommand { get; set; }
        public ICommand BrotherPrinterCommand { get; set; }
        public ICommand MaintenanceCommand { get; set; }

        /// <summary>
        /// The finally block clears IsBusy whether or not the try body throws.
        /// </summary>
        async Task LoadRows()
        {
            IsBusy = true;

            try
            {
            }
            finally
            {
                IsBusy = false;
            }


        }

    }
}
