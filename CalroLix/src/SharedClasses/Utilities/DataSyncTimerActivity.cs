/*
 * Uploads label history in the background once when the timer starts and then, on ticks, at most
 * once every eight minutes while internet is available. Before uploading, CheckOfflineValidity
 * blocks the upload while the stored OfflineMode flag is on for a location that allows offline
 * days. Once those days have passed, it alerts and logs out. An Unauthorized upload result shows
 * one session-expired notice and logs out. Logging out clears offline mode, then either refreshes
 * the login page's view model or navigates to the login page.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using CalroLix;
using CalroLix.DataSources;
using CalroLix.Interfaces;
using CalroLix.Pages;
using CalroLix.Properties;
using SharedClasses.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SharedClasses.Utilities
{
    public class DataSyncTimerActivity : ITimerActivity
    {
        /// <summary>
        /// Minutes that must pass since _lastDataSyncTime before a tick uploads again.
        /// </summary>
        private readonly int _syncInterval = 8;

        private DateTime _lastDataSyncTime;

        public string ActivityName => typeof(DataSyncTimerActivity).Name;

        private INavService navService;
        /// <summary>
        /// Static, so it is counted across instances; once any overdue-offline alert has fired,
        /// CheckOfflineValidity returns false on every later call and uploads stop.
        /// </summary>
        public static int CheckPopupCount = 0;

        public async Task OnScheduleTaskAsync(bool hasTimeExpired)
        {
            try
            {
                // The task is not awaited, so this returns at once and exceptions inside
                // UploadInBackground never reach this catch.
                Task.Run(UploadInBackground);
            }
            catch (Exception ex)
            {
                //Do nothing
            }
        }

        /// <summary>
        /// Cleared on the first Unauthorized result so the notice and logout happen once for every
        /// instance.
        /// </summary>
        internal static bool showTokenExpiryPopUp = true;

        private async Task UploadInBackground()
        {
            //Checking to see if its active for more than 8 minutes and isValid offline
            if ((DateTime.Now - _lastDataSyncTime).TotalMinutes > _syncInterval &&
                Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // Stamped before the validity check, so a blocked or failed attempt still waits
                // the full interval.
                _lastDataSyncTime = DateTime.Now;
                if (await CheckOfflineValidity(isShowAlert: true))
                {
                    //Upload
                    await TryUploadLabelDatas();
                }
            }
        }

        private async Task TryUploadLabelDatas()
        {
            var result = await UploadLogic.UploadLabelHistory();

            if (result == "Unauthorized" && showTokenExpiryPopUp)
            {
                showTokenExpiryPopUp = false;
                navService ??= DependencyService.Get<INavService>();
                if (App.isDialogOpen && !((Application.Current.MainPage as NavigationPage)?.CurrentPage is LoginPage))
                {
                    await Device.InvokeOnMainThreadAsync(async () =>
                    {
                        await navService.AlertDialogAsync(AppResources.session_expired, "Notice", "OK");
                    });
                }

                await AutoLogout();
            }
        }

        private async Task AutoLogout()
        {
            // Fire-and-forget refresh of app settings; the logout below does not wait for it.
            _ = Task.Run(async () =>
            {
                var appSettingsService = IocServiceProvider.ServiceProvider.GetService<IAppSettingServices>();
                await appSettingsService?.GetAppSettings();
            });

            UserInfoDataSource.UpdateUserInfo(new SharedClasses.Model.UserInfo { Key = "OfflineMode", Value = "false" });

            if ((Application.Current.MainPage as NavigationPage)?.CurrentPage is LoginPage)
            {
                //Don't show Pop Up and refresh Login's viewmodel
                (((LoginPage)(Application.Current.MainPage as NavigationPage)?.CurrentPage).BindingContext as BaseViewModel)?.RefreshDataCommand.Execute(ActivityName);
            }
            else
            {
                navService ??= DependencyService.Get<INavService>();
                await navService.SetMainPage<LoginPageViewModel>();
            }
        }

        private async Task<bool> CheckOfflineValidity(bool isShowAlert = false)
        {
            try
            {
                if (CheckPopupCount > 0)
                {
                    return false;
                }
                var loc = LocationDataSource.GetLocation();

                if (loc?.AllowedOfflineDays > 0)
                {
                    var userInfo = UserInfoDataSource.GetUserInfo("OfflineMode");
                    if (userInfo != null && userInfo.Value.ToLower() == "true")
                    {
                        // Example: Modified on day 1 with AllowedOfflineDays 3 is overdue from day
                        // 4. Before that, this method still returns false, which blocks the upload
                        // without an alert.
                        if (isShowAlert && DateTime.Now >= userInfo.Modified.AddDays(loc.AllowedOfflineDays.Value))
                        {
                            CheckPopupCount++;

                            //Suppress Dialog if User is Currently on LoginPage
                            if (!((Application.Current.MainPage as NavigationPage)?.CurrentPage is LoginPage))
                            {
                                var showAlertService = DependencyService.Get<IShowAlertService>();
                                await showAlertService?.ShowAlert("Alert",
                                    AppResources.offline_mode_on_invalid_day_BackSync, "Sign Out Now");
                            }

                            await AutoLogout();
                        }

                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                //Do nothing
            }

            // Reached when the location allows no offline days, offline mode is off, or an
            // exception was caught.
            return true;
        }

        public async Task OnStartTaskAsync()
        {
            try
            {
                // Stamping here makes the first tick upload wait eight minutes after this
                // start-time upload.
                _lastDataSyncTime = DateTime.Now;
                Task.Run(async () =>
                {
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet && await CheckOfflineValidity(isShowAlert: true))
                    {
                        await TryUploadLabelDatas();
                    }
                });
            }
            catch (Exception ex)
            {
                //Do nothing
            }
        }
    }
}
