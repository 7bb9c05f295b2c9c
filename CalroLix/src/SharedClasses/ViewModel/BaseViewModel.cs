/*
 * Serves as the common base for the app's view models. It implements INotifyPropertyChanged
 * through SetProperty, exposes a title and page chrome flags, and provides back, home, settings,
 * help and sync commands that route through INavService. Navigation commands pass through
 * CanNavigate, a per-instance lock and timestamp that drops taps arriving within 300 ms of the
 * last accepted one. The sync command checks offline-mode limits and network access before moving
 * to the web service screen via AppSettings.SyncNavArg. Init, InitAsync, NavigatingFromAsync and
 * ClearDataOnBack are overridable hooks that do nothing here.
 */
using CalroLix.DataSources;
using CalroLix.Interfaces;
using CalroLix.Pages;
using CalroLix.Properties;
using SharedClasses.DataSources;
using SharedClasses.Model;
using SharedClasses.Utilities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using static SharedClasses.Utilities.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SharedClasses.ViewModel
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        #region Fields
        private string _title;
        private Command _goBackCommand;
        private Command _refreshDataCommand;
        private bool _isBackButtonVisible;


        private string _settingSelectedColor;
        private string _helpSelectedColor;

        protected int tappedCount;
        protected readonly TimeSpan TapInterval = new TimeSpan(0, 0, 0, 0, 300);
        /// <summary>
        /// Guards LastTapTime, so two taps on different threads cannot both pass CanNavigate.
        /// </summary>
        private object lockObj = new object();
        #endregion

        private bool _isVisibleHomeIcon = true;
        private bool _isVisibleBlueHeader = true;
        private bool _isVisibleFooter = true;

        //Constructor
        protected BaseViewModel()
        {
            // The parameterless constructor resolves the navigation service from the Xamarin.Forms
            // DependencyService; the other constructor takes it from the caller.
            NavService = DependencyService.Get<INavService>();
            GoBackCommand = GoBackCommand ?? new Command(async () => await GoBack().ConfigureAwait(false));
        }

        protected BaseViewModel(INavService navService)
        {
            NavService = navService;
            GoBackCommand = GoBackCommand ?? new Command(async () => await GoBack().ConfigureAwait(false));
        }

        #region Properties
        protected INavService NavService { get; }
        public string Title
        {
            get { return _title; }
            set => SetProperty(ref _title, value);
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised by NotifyAlert with the message text.
        /// </summary>
        public event EventHandler<string> Alert;

        public virtual void Init()
        {
        }

        /// <summary>
        /// Used to recreate viewmodels from state
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="arg"></param>
        /// <returns></returns>
        public virtual Task InitAsync<T>(T arg)
        {
            // Returns the argument wrapped in a completed task, so the base version has no effect.
            return Task.FromResult(arg);
        }

        public virtual Task NavigatingFromAsync(string viewModelName)
        {
            // Nothing to do here. Just a hook
            return Task.FromResult(viewModelName);
        }

        public virtual Task ClearDataOnBack<T>(T arg)
        {
            return Task.FromResult(arg);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// When the default equality comparer finds the values equal, returns false and raises
        /// nothing. Otherwise stores the value, runs onChanged, then notifies under the calling
        /// property's name.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        public void NotifyAlert(string message)
        {
            Alert?.Invoke(this, message);
        }

        #region Command
        public Command GoBackCommand
        {
            get => _goBackCommand;
            set
            {
                SetProperty(ref _goBackCommand, value);
            }
        }

        public Command SettingsCommand => new Command(async () => await SettingCommandTask().ConfigureAwait(false));
        public Command HomeCommand => new Command(async () => await HomeCommandTask().ConfigureAwait(false));
        public Command HelpCommand => new Command(async () => await HelpCommandTask().ConfigureAwait(false));
        public Command SyncCommand => new Command(async () => await SyncCommandTask().ConfigureAwait(false));
        /// <summary>
        /// Unlike the shortcut commands above, which build a new Command on each get, this command
        /// is stored and raises a change notification when replaced.
        /// </summary>
        public Command RefreshDataCommand
        {
            get => _refreshDataCommand;
            set
            {
                SetProperty(ref _refreshDataCommand, value);
            }
        }

        public bool IsBackButtonVisible
        {
            get => _isBackButtonVisible;
            set
            {
                SetProperty(ref _isBackButtonVisible, value);
            }
        }

        public bool IsVisibleHomeIcon
        {
            get => _isVisibleHomeIcon;
            set
            {
                SetProperty(ref _isVisibleHomeIcon, value);
            }
        }

        public bool IsVisibleBlueHeader
        {
            get => _isVisibleBlueHeader;
            set
            {
                SetProperty(ref _isVisibleBlueHeader, value);
            }
        }

        public bool IsVisibleFooter
        {
            get => _isVisibleFooter;
            set
            {
                SetProperty(ref _isVisibleFooter, value);
            }
        }

        public string SettingsSelectedColor
        {
            get => _settingSelectedColor;
            set
            {
                SetProperty(ref _settingSelectedColor, value);
            }
        }
        public string HelpSelectedColor
        {
            get => _helpSelectedColor;
            set
            {
                SetProperty(ref _helpSelectedColor, value);
            }
        }
        /// <summary>
        /// Defaults to DateTime.MinValue, so the first tap passes CanNavigate.
        /// </summary>
        public DateTime LastTapTime { get; set; }

        #endregion

        /// <summary>
        ///     Groups the execution of clicked commands
        ///     to prevent multiple tasks from executing simultaneously
        /// </summary>
        /// <returns></returns>
        protected virtual bool CanNavigate()
        {
            // For example, a tap accepted at 0 ms sets LastTapTime. A tap at 200 ms is rejected
            // without moving it, and a tap at 350 ms is accepted.
            lock (lockObj)
            {
                var now = DateTime.Now;
                if (now - LastTapTime < TapInterval)
                {
                    return false;
                }
                LastTapTime = now;
                return true;
            }
        }

        private async Task GoBack()
        {
            // The start time is recorded even when the tap is then rejected.
            AppSettings.NavStartTime = DateTime.Now;
            if (CanNavigate())
            {
                await NavService.GoBack().ConfigureAwait(false);
            }
        }
        private async Task SettingCommandTask()
        {

            if (CanNavigate())
            {
                await NavService.NavigateTo<SettingsViewModel>().ConfigureAwait(false);
            }

        }

        private async Task HomeCommandTask()
        {
            if (CanNavigate())
            {
                // When the current navigation stack is already rooted at MainPage, it returns to
                // that root. Otherwise the main page is set through SetMainPage for
                // MainPageViewModel.
                if (Application.Current.MainPage is NavigationPage nav && nav.RootPage is MainPage)
                {
                    await NavService.GoToRootPageAsync<MainPageViewModel>(false).ConfigureAwait(false);
                }
                else
                {
                    await NavService.SetMainPage<MainPageViewModel>().ConfigureAwait(false);
                }
            }
        }

        private async Task HelpCommandTask()
        {
            if (CanNavigate())
            {
                await NavService.NavigateTo<HelpPageViewModel>().ConfigureAwait(false);
            }
        }
        /// <summary>
        /// The offline-mode check runs before the network check, so a device in offline mode gets
        /// the offline message even without connectivity.
        /// </summary>
        private async Task SyncCommandTask()
        {
            var accountLocation = LocationDataSource.GetLocation();
            // Offline rules apply only when the location allows a positive number of offline days;
            // a null allowance counts as 0.
            if (accountLocation != null && (accountLocation.AllowedOfflineDays ?? 0) > 0)
            {
                var _offlineModeSetting = UserInfoDataSource.GetUserInfo("OfflineMode");
                // The stored value is compared case-insensitively with "true".
                if (_offlineModeSetting != null && _offlineModeSetting.Value.ToLower() == "true")
                {
                    // The mode stays valid until its last modification time plus the allowance.
                    // For example, switched on at 09:00 with 2 days allowed, it is valid until
                    // 09:00 two days later.
                    var isValidDay = DateTime.Now < _offlineModeSetting.Modified.AddDays(accountLocation.AllowedOfflineDays.Value);
                    var msg = isValidDay ? AppResources.offline_mode_on_valid_day : AppResources.offline_mode_on_invalid_day;
                    await Device.InvokeOnMainThreadAsync(async () =>
                    {
                        await NavService.AlertDialogAsync(msg, "Sign Out Now", "OK");
                    });
                    if (!isValidDay)
                    {
                        // Started without awaiting, so the settings refresh runs in the background
                        // while offline mode is switched off and the login page is shown.
                        Task.Run(async () =>
                        {
                            await IocServiceProvider.ServiceProvider.GetService<IAppSettingServices>()?.GetAppSettings();
                        });
                        UserInfoDataSource.UpdateUserInfo(new UserInfo
                        {
                            Key = "OfflineMode",
                            Value = "false"
                        });
                        await NavService.SetMainPage<LoginPageViewModel>();
                    }
                    // With offline mode on, sync never proceeds, whether or not the period has
                    // expired.
                    return;
                }
            }

            // Without internet access, the alert is shown on the main thread and sync stops.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    await NavService.AlertDialogAsync(AppResources.network_connect_err, null, "OK");
                });
                return;
            }
            if (AppSettings.UserSession != null)
            {
                // The sync mode is passed through the shared SyncNavArg rather than as a
                // navigation parameter.
                AppSettings.SyncNavArg = Sync.RefreshData;
                await NavService.NavigateTo<WebServiceData>().ConfigureAwait(false);
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Alert", AppResources.sync_error, "OK").ConfigureAwait(false);
            }
        }
    }
}
