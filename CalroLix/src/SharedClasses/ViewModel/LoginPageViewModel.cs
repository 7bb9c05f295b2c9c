/*
 * Drives the login page: it holds the typed credentials, the offline-mode switch, the language
 * choice and the login button text, and runs the login when the button is pressed. The constructor
 * loads the stored offline flag and the settings, hooks a messaging handler and picks the shown
 * language. A press either takes the automatic route when offline mode is on, which goes to the
 * printer setup or main page, or validates the entries and calls the login data source before
 * moving to the web service page. Click guarding, the device id and the shared AppSettings and
 * TrackEvent state link these steps, so their order matters.
 */
using CalroLix.DataSources;
using CalroLix.Interfaces;
using CalroLix.Services;
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using SharedClasses.Model;
using SharedClasses.Utilities;
using CalroLix.Properties;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using SharedClasses.CustomControls;
using System.Linq;
using SharedClasses.DataSources;
using Properties = CalroLix.Properties;

namespace SharedClasses.ViewModel
{
	/// <summary>
	/// Login Page View Model
	/// </summary>
	class LoginPageViewModel : BaseValidationViewModel
	{
		#region Fields

		/// <summary>
		/// Created as thread-safe lazy, so the data source is only built on the first .Value
		/// access, in LogEvent or the online login.
		/// </summary>
		private readonly Lazy<LoginDataSource> _logindataSource;

		private List<GenericKeyValue> getLang;

		/// <summary>
		/// Store the Selected Lang Index
		/// </summary>
		private int _selectedLangIndex = Preferences.Get("AppSelectedLangIndex", 0);

		/// <summary>
		/// Click guard: ButtonClicked runs only while this is 0 and sets it to 1; every exit path
		/// and RefreshAction put it back to 0.
		/// </summary>
		private int buttonClickCount = 0;

		private bool isToggled;
		/// <summary>
		/// Last offline state written to storage, so OfflineMode_Toggled can skip writes when the
		/// value has not changed.
		/// </summary>
		private bool oldToggledValue;
		private Switch offlineMode;
		private string password;
		private string userName;
		/// <summary>
		/// Filled by GetDeviceInfo during LogEvent, and copied onto the login session; it stays
		/// empty when no location code is stored.
		/// </summary>
		string deviceId = string.Empty;
		/// <summary>
		/// Resolved on first CheckSettings from the IoC provider rather than injected.
		/// </summary>
		public IMessagingService messaging;
		private bool _isShowIndicator;
		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets login entry fields
		/// </summary>
		public string UserName
		{
			get { return userName; }
			set
			{
				userName = value;
				Validate(() => string.IsNullOrWhiteSpace(userName), "UserName must be provided.", nameof(UserName));
				OnPropertyChanged(nameof(UserName));
			}
		}

		/// <summary>
		/// Gets or sets password field
		/// </summary>
		public string Password
		{
			get { return password; }
			set
			{
				password = value;
				Validate(() => string.IsNullOrWhiteSpace(password), "Password must be provided", nameof(Password));
				OnPropertyChanged(nameof(Password));
			}
		}

		public Switch OfflineMode
		{
			get { return offlineMode; }
			set
			{
				offlineMode = value;
				OnPropertyChanged(nameof(OfflineMode));
			}
		}

		public bool IsToggled
		{
			get { return isToggled; }
			set
			{
				// Starts OfflineMode_Toggled to persist the change; the setter does not wait for
				// that write to finish.
				isToggled = value;
				OfflineMode_Toggled(value);
				OnPropertyChanged(nameof(IsToggled));

			}
		}

		/// <summary>
		/// hide password toggle property
		/// </summary>
		private bool isPassword = true;
		/// <summary>
		/// Hide password toggle
		/// </summary>
		public bool IsPassword
		{
			get { return isPassword; }
			set { isPassword = value; OnPropertyChanged(nameof(IsPassword)); }
		}

		/// <summary>
		/// show password toggle property
		/// </summary>
		private string passwordImage = "passwordShow.png";
		/// <summary>
		/// Show password toggle
		/// </summary>
		public string PasswordImage
		{
			get { return passwordImage; }
			set { passwordImage = value; OnPropertyChanged(nameof(PasswordImage)); }
		}

		public Command ShowPasswordLogic { get; }

		#endregion

		#region Lang and Labguage Name Properties
		/// <summary>
		/// Set Languages
		/// </summary>
		public List<GenericKeyValue> GetLang
		{

			get { return getLang; }
			set
			{
				getLang = value;
				OnPropertyChanged(nameof(GetLang));
			}
		}
		/// <summary>
		/// Set Selected Lang Index
		/// </summary>
		public int SelectedLangIndex
		{

			get => _selectedLangIndex;

			set
			{
				// UpdateAppLanguage runs only when SetProperty reports a real change, so setting
				// the same index again does not rebuild the page.
				if (SetProperty(ref _selectedLangIndex, value))
				{
					UpdateAppLanguage();
				}
			}
		}

		/// <summary>
		/// IndicatorVisibility
		/// </summary>
		public bool IsShowIndicator
        {
			get => _isShowIndicator;
			set => SetProperty(ref _isShowIndicator, value);
		}


        #region Lang Name
        /// <summary>
        /// Get set LangName for Toggle button
        /// </summary>

        public string ChooseLanguageText { get; set; }
		#endregion 
		#endregion

		/// <summary>
		/// Flag To show Offline Mode or Not.
		/// </summary>
		public bool OffLineModeVisiblity
		{
			get 
			{
				// Read afresh on every get: true only for a stored location with
				// AllowedOfflineDays above zero, e.g. 0 gives false and 3 gives true.
				AccountLocation location = LocationDataSource.GetLocation();
				if (location is not null && location.AllowedOfflineDays > 0)
                {
					return true;
				}
				return false; 
			}
		}
		#region Commands
		/// <summary>
		/// Login Button clicked property
		/// </summary>
		public ICommand LoginButtonClicked { get; set; }

		public ICommand LinkCommand => new Command<string>(url =>
		{
			Launcher.OpenAsync(new Uri(url));
		});
		#endregion

		#region variable for Login Text and Login button
		//1179-30 March 2023 Restart button with Start printing text when Auto login is ON.
		private string _loginButtonText;
		public string LoginButtonText
		{
			get { return _loginButtonText; }
			set { SetProperty(ref _loginButtonText, value); }
		}
		private bool _isVisibleLogin;

		public bool IsVisibleLogin
		{
			get { return _isVisibleLogin; }
			set { SetProperty(ref _isVisibleLogin, value); }
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Login Page View Model Constructor
		/// </summary>
		public LoginPageViewModel(INavService navService) : base(navService)
		{
			RefreshDataCommand = new Command(RefreshAction);
			_logindataSource = new Lazy<LoginDataSource>(true);
			SetOfflineToggle();
			ShowPasswordLogic = new Command(ShowPasswordToggle);
			// Wraps the Task-returning ButtonClicked so the command can await it.
			LoginButtonClicked = new Command(async () => await ButtonClicked().ConfigureAwait(false));
			CheckSettings();
			LanguageSupport lanclass = new();
			GetLang = lanclass.GetLanguages();
			// Matches the stored AppLanguage against each entry's Value, falls back to the first
			// entry, and leaves ChooseLanguageText null if the list is empty.
			GenericKeyValue sellang = GetLang.FirstOrDefault(l => l.Value == Preferences.Get("AppLanguage", ""));
			if (sellang is null)
				sellang = GetLang.FirstOrDefault();
			ChooseLanguageText = sellang?.Key;

			//1185: To initialize object of plugin so that we can enable bluetooth
			DependencyService.Get<IBluetoothCall>();
		}

		#endregion

		#region public prop
		private async void CheckSettings()
		{
			if (messaging == null)
			{
				messaging = SharedClasses.Utilities.IocServiceProvider.ServiceProvider.GetService<IMessagingService>();
			}

			// Adds ReceivedMessage only when no handler is attached, so the repeated calls from
			// the constructor, refresh and each message do not stack duplicate subscriptions.
			if (messaging.SendMessage == null)
			{
				messaging.SendMessage += ReceivedMessage;
			}

			// Settings are read from the database only when not already cached, taking the first
			// row; an empty table leaves them null.
			if (AppSettings.Settings == null)
			{
				var m = await DBManager.Instance.GetAllTableDataAsync<Settings>();
				AppSettings.Settings = m?.FirstOrDefault();

			}
			//1179-30 March 2023 Restart button with Start printing text when Auto login is ON.
			if (AppSettings.Settings is not null && AppSettings.Settings.AutoLogIn)
            {
				IsVisibleLogin = false;
				LoginButtonText = AppResources.start_printing; 
			}
            else
            {
				IsVisibleLogin = true;
				LoginButtonText = AppResources.loginButtonText; 
			}
		}

		private void RefreshAction(object obj)
		{
			// Resets the click guard and reloads both the offline toggle and settings, so the page
			// reflects current stored state.
			buttonClickCount = 0;
			SetOfflineToggle();
			CheckSettings();
		}

		/// <summary>
		/// Check and Receive Message of Offline Mode or not for Auto Login Functionality.
		/// </summary>
		/// <param name="item"></param>
		/// <param name="e"></param>
		public void ReceivedMessage(object item, System.EventArgs e)
		{
			CheckSettings();
		}

		#endregion

		#region AutoLogin
		/// <summary>
		/// Auto Login if Autologin is ON and Location Code is also stored.
		/// </summary>
		private async Task AutoLogin()
		{
			try
			{
				// Records the login event, which also restores the user session from stored user
				// info, before deciding where to go.
				await LogEvent("Automatic Login");
				var prndetail = await PrinterSetupDataSource.GetActivePrinterSetupAsync();

				// No active printer setup sends the user to the linked printer page first;
				// otherwise straight to the main page.
				if (prndetail == null)
				{
					await NavService.NavigateTo<LinkedPrinterViewModel>().ConfigureAwait(false);
				}
				else
				{
					await NavService.SetMainPage<MainPageViewModel>().ConfigureAwait(false);
				}
			}
			catch (Exception)
			{
			}
		}
		#endregion
		#region Can Submit
		/// <summary>
		/// can submit on login button clicked
		/// </summary>
		/// <returns>bool</returns>
		private async Task ButtonClicked()
		{
			IsShowIndicator = true;
			// These sync-timer flags are reset on every press, before the click guard is checked.
			DataSyncTimerActivity.showTokenExpiryPopUp = true;
			DataSyncTimerActivity.CheckPopupCount = 0;
			if (buttonClickCount < 1)
			{// prevent multiple clicks
				buttonClickCount++;
				string userID = UserName?.Trim();
				string password = Password;
				string locationCode = string.Empty;
				try
				{
					Preferences.Remove("StoppedTimerTime");
					Preferences.Set("LastLoginTime", DateTime.Now.ToString("dd-MMM-yyyy HH:mm tt"));
					// Offline mode skips credential checks and the server entirely and takes the
					// automatic login route.
					if (IsToggled)
					{
						await AutoLogin();
						//Reset counter on offline mode
						buttonClickCount = 0;
						IsShowIndicator = false;
						return;
					}
					locationCode = Preferences.Get("LocationCode", "");
					// The empty-entry alert fires only when both fields are empty and auto login
					// is off; with auto login the location code alone may be sent.
					if (string.IsNullOrEmpty(userID) &&
					   string.IsNullOrEmpty(password) && !AppSettings.Settings.AutoLogIn)
					{
						await MainThread.InvokeOnMainThreadAsync(async () =>
						{
							await NavService.AlertDialogAsync(Properties.AppResources.loginDataEntryError).ConfigureAwait(false);
						}).ConfigureAwait(false);
						//Reset counter on error
						buttonClickCount = 0;
						IsShowIndicator = false;
						return;
					}
					// Typing ResetFlex as the user name, in any letter case, clears app data,
					// reinitialises the database and returns to the location page.
					if (userID.Equals("ResetFlex",StringComparison.OrdinalIgnoreCase))
					{
						DataCleanupMaint.ResetFlex();
						DBManager.Instance.InitializedDB();
						await NavService.NavigateTo<LocationPageViewModel>().ConfigureAwait(false);
						buttonClickCount = 0;
						IsShowIndicator = false;
						return;
					}
				}
				catch (Exception ex)
				{
					IsShowIndicator = false;
				}
				// Reached also after an exception in the block above, in which case locationCode
				// may still be empty.
				var current = Connectivity.NetworkAccess;
				if (current == NetworkAccess.Internet)
				{
					try
					{
						// LoginWithLocationCodeOnlyIsValid is true only when settings exist and
						// auto login is on.
						AuthUser user = new AuthUser()
						{
							LocationCode = locationCode,
							Password = password,
							Username = userID,
							LoginWithLocationCodeOnlyIsValid = AppSettings.Settings != null && AppSettings.Settings.AutoLogIn
						};
						// A null result means the server rejected the login and leads to the
						// invalid login alert.
						var login = await _logindataSource.Value.ExecuteLogin(user);
						if (login is not null)
						{
							try
							{
								// for normal and auto login it should store username.
								await UserInfoDataSource.UpdateUserInfoAsync(new UserInfo { Key = "User", Value = (AppSettings.Settings == null || !AppSettings.Settings.AutoLogIn) ? UserName : login.Username });
								await LogEvent("Manual Login");
								AppSettings.UserSession = login;
								// LogEvent above fills deviceId, so this assignment depends on
								// that call order.
								login.DeviceId = deviceId;
								await _logindataSource.Value.LoginConfigAsync(login);
							}
							catch (Exception ex)
							{ }
							finally
							{
								// Runs even if storing or configuring fails, so a successful login
								// always gets its session set and reaches the web service page.
								AppSettings.UserSession = login;
								await NavService.SetMainPage<WebServiceData>();
								IsShowIndicator = false;
							}
							Preferences.Set("User", userID);
						}
						else
						{
							await MainThread.InvokeOnMainThreadAsync(async () =>
							{
								await NavService.AlertDialogAsync(Properties.AppResources.invalid_login);
							});
						}
					}
					catch (Exception) { return; }
					finally
					{
						//Reset counter on complete login
						IsShowIndicator = false;
						buttonClickCount = 0;
					}

				}
				else
				{
					// No internet: the guard is reset, the network state is tracked as an event
					// and an alert is shown.
					IsShowIndicator = false;
					buttonClickCount = 0;
					TrackEvent.dictEvent.Clear();
					TrackEvent.dictEvent.Add("Network Error", current.ToString());
					TrackEvent.TrackThisEvent(TrackEvent.dictEvent);
					await MainThread.InvokeOnMainThreadAsync(async () =>
					{
						await NavService.AlertDialogAsync(Properties.AppResources.network_connect_err);
					});
				}
			}
		}
		#endregion
		#region Log Event
		/// <summary>
		/// Log Event
		/// </summary>
		/// <param name="pValue">value</param>
		private async Task LogEvent(string pValue)
		{
			var locationCode = string.Empty;
			try
			{
				// Failures here are swallowed so the event below is still tracked; the session is
				// rebuilt from the stored User entry.
				locationCode = Preferences.Get("LocationCode", "");
				var logindb = _logindataSource.Value;
				var user = await UserInfoDataSource.GetUserInfoAsync("User");
				AppSettings.UserSession = logindb.GetUserLogin(user?.Value);
			}
			catch (Exception)
			{
				// do nothing here as it is just record the login event.
			}
			await GetDeviceInfo(locationCode, pValue);
		}
		#endregion
		#region Get Device Info
		/// <summary>
		/// Get Device Info
		/// </summary>
		/// <param name="locationCode">location code</param>
		/// <param name="pValue">p value</param>
		private async Task GetDeviceInfo(string locationCode, string pValue)
		{
			try
			{
				// TrackEvent.dictEvent is shared, so it is cleared before adding this event's user
				// name and time entry.
				TrackEvent.dictEvent.Clear();
				TrackEvent.dictEvent.Add(pValue, $"{userName} : {DateTime.Now.ToString(CultureInfo.CurrentCulture)}");
				TrackEvent.TrackThisEvent(TrackEvent.dictEvent);

				// Without a location code no device id is fetched and deviceId keeps its previous
				// value.
				if (!string.IsNullOrEmpty(locationCode))
				{
					deviceId = await DependencyService.Get<IJalriViaInfo>().GetDeviceId();
					if (!string.IsNullOrEmpty(deviceId))
					{
						TrackEvent.dictEvent.Add("DeviceId", deviceId);
					}
					AppSettings.UserSession.DeviceId = deviceId;
					// The dictionary is not cleared before this second track, so it sends both the
					// login entry and the DeviceId entry.
					TrackEvent.TrackThisEvent(TrackEvent.dictEvent);
				}
			}
			catch (Exception ex)
			{
			}
		}
		#endregion

		#region Offline Mode Toggle
		/// <summary>
		/// Set Offline Toggle
		/// </summary>
		private async Task SetOfflineToggle()
		{
			var data = await UserInfoDataSource.GetUserInfoAsync("OfflineMode");
			// Only the exact stored text "true" turns offline mode on; a missing entry or any
			// other value means off.
			if (data is not null && data.Value == "true")
			{
				// Setting oldToggledValue before IsToggled makes OfflineMode_Toggled return early,
				// so loading the stored value does not write it back.
				oldToggledValue = true;
				IsToggled = true;
			}
			else
			{
				oldToggledValue = false;
				IsToggled = false;
			}
		}
		/// <summary>
		/// Offline Mode Toggled
		/// </summary>
		/// <param name="pValue">value</param>
		private async Task OfflineMode_Toggled(bool pValue)
		{
			if (oldToggledValue == pValue)
				return;

			if (pValue)
			{
				// Turning on saves the flag with the current timestamp; turning off saves "false"
				// and clears the timestamp.
				await UserInfoDataSource.UpdateUserInfoAsync(new UserInfo { Key = "OfflineMode", Value = "true" });
				await UserInfoDataSource.UpdateUserInfoAsync(new UserInfo { Key = "OfflineTimeStamp", Value = EquationDateFormat.CurrentDateTimeStr });
			}
			else
			{
				await UserInfoDataSource.UpdateUserInfoAsync(new UserInfo { Key = "OfflineMode", Value = "false" });
				await UserInfoDataSource.UpdateUserInfoAsync(new UserInfo { Key = "OfflineTimeStamp", Value = string.Empty });
			}
			oldToggledValue = pValue;
		}
		#endregion
		#region Update Application Lang
		/// <summary>
		/// Update Applicaiton Language
		/// </summary>
		private async void UpdateAppLanguage()
		{
			if (GetLang is not null && GetLang.Any())
			{

				// Saves both the language value and its index, so the next constructor restores
				// the same choice through the field initialiser and the AppLanguage match.
				Preferences.Set("AppLanguage", GetLang[SelectedLangIndex]?.Value);
				Preferences.Set("AppSelectedLangIndex", SelectedLangIndex);
				var currentculture = new CultureInfo(GetLang[SelectedLangIndex]?.Value);
				System.Threading.Thread.CurrentThread.CurrentCulture = currentculture;
				System.Threading.Thread.CurrentThread.CurrentUICulture = currentculture;
				AppResources.Culture = currentculture;
				// Replaces the main page with a new login page once the thread and resource
				// cultures are switched.
				await NavService.SetMainPage<LoginPageViewModel>();
			}
		}
        #endregion

        #region Show Password Toggle
        /// <summary>
        /// Show Password Toggle
        /// </summary>
        private void ShowPasswordToggle()
		{
			// Flips masking and swaps the icon: a masked field shows passwordHide.png once
			// revealed, and passwordShow.png when masked again.
			if (IsPassword)
			{
				PasswordImage = "passwordHide.png";
				IsPassword = false;
			}
			else
			{
				PasswordImage = "passwordShow.png";
				IsPassword = true;
			}
		}
		#endregion
	}
}
