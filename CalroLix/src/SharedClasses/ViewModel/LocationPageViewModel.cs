using CalroLix.DataSources;
using CalroLix.Interfaces;
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using SharedClasses.Model;
using SharedClasses.Utilities;
using SharedClasses.ViewModel;
using System.Collections.Generic;
using SharedClasses.DataSources;
using SharedClasses;
using Microsoft.AppCenter;
using Properties = CalroLix.Properties;

namespace SharedClasses.ViewModel
{
	/// <summary>
	/// Location Page View Model
	/// </summary>
	public class LocationPageViewModel : BaseValidationViewModel
	{
		#region Fields
		private string locationEntryText;
		private bool _isBusy;
		#endregion

		#region Constructor
		/// <summary>
		/// Location Page View Model Constructor
		/// </summary>
		public LocationPageViewModel(INavService navService) : base(navService)
		{
			// Both commands are bound once here; the view only invokes them.
			LocationButtonClicked = new Command(ButtonClicked);
			InfoCommand = new Command(InfoCommandClicked);
			// The location page is the start of the flow, so nothing may remain behind it for back
			// navigation to reach.
			NavService.ClearBackStack();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets or sets location text entry field 
		/// </summary>
		public string LocationEntryText
		{
			get { return locationEntryText; }
			set
			{
				// The code is stored in upper case, trimmed and culture-invariant, so " ab12" and
				// "AB12" validate and persist as the same value; null stays null.
				locationEntryText = value?.ToUpper(CultureInfo.InvariantCulture).Trim();
				OnPropertyChanged(nameof(LocationEntryText));
			}
		}

		/// <summary>
		/// Gets or sets the property value if activity progress running or not.
		/// </summary>
		public bool IsBusy
		{
			get => _isBusy;
			set => SetProperty(ref _isBusy, value);
		}
		#endregion

		#region Commands

		/// <summary>
		/// Location Button clicked property
		/// </summary>
		public ICommand LocationButtonClicked { get; set; }
		public ICommand InfoCommand { get; set; }
		/// <summary>
		/// Weblink click
		/// </summary>
		public ICommand LinkCommand => new Command<string>(url =>
		{
			Launcher.OpenAsync(new Uri(url));
		});
		#endregion

		#region Can Submit
		/// <summary>
		/// Can Submit
		/// </summary>
		/// <returns>bool</returns>
		private bool CanSubmit()
		{
			return !HasErrors;
		}
		#endregion

		#region Init
		/// <summary>
		/// Init
		/// </summary>
		public override void Init()
		{
			// A location code already kept in preferences skips this page. NewPage is not awaited,
			// so Init returns before the navigation finishes.
			if (IsValidatedAsync())
			{
				NewPage();
			}
		}
		#endregion

		#region Save Printer Settings
		/// <summary>
		/// Save printer settings
		/// </summary>
		/// <param name="printerSetups">printer setups</param>
		private static void SavePrinterSettings(List<PrinterSetup> printerSetups)
		{
			foreach (var printerSetup in printerSetups)
			{
				// These are old media type ids remapped to the current radio-button ids, each with
				// a fixed darkness: 1 becomes 3 (darkness 3), 2 becomes 1 (darkness 8), 3 becomes
				// 2 (darkness 12). Any other id is passed through unchanged.
				switch (printerSetup.MediaTypeId)
				{
					case 1: //Media type id 1 = Thermal Transfer and its new id will be 3 as UI media type radio buttons are changed to Continuous & Direct Thermal Media 
						printerSetup.MediaTypeId = 3;
						printerSetup.MediaDarkness = 3;
						break;
					case 2://Media type id 2 = Direct Thermal Labels and its new id will be 1 
						printerSetup.MediaTypeId = 1;
						printerSetup.MediaDarkness = 8;
						break;
					case 3://Media type id 3 = Direct Thermal Ticket and its new id will be 2  
						printerSetup.MediaTypeId = 2;
						printerSetup.MediaDarkness = 12;
						break;
				}
			}
			var result = PrinterSetupDataSource.InsertPrinter(printerSetups);
			// An alert is shown only when the insert result contains this exact text; any other
			// result string is dropped without a message.
			if (result.Contains("Printers Added"))
			{
				Application.Current.MainPage.DisplayAlert(Properties.AppResources.info, result, "Ok");
			}
		}
		#endregion

		#region viewmodel Valiedated Async
		/// <summary>
		/// ViewModel Validated Async
		/// </summary>
		/// <returns>bool</returns>
		private bool IsValidatedAsync()
		{
			// An empty default means a missing key and an empty stored code both count as not
			// validated.
			var valData = Preferences.Get("LocationCode", "");
			if (!string.IsNullOrEmpty(valData))
			{
				return true;
			}
			return false;
		}
		#endregion

		#region New Page
		/// <summary>
		/// New Page Async
		/// </summary>
		private async Task NewPage()
		{
			await NavService.NavigateTo<LoginPageViewModel>().ConfigureAwait(false);
		}
		#endregion

		#region private comand 
		private void InfoCommandClicked()
		{
			Application.Current.MainPage.DisplayAlert(Properties.AppResources.info, Properties.AppResources.info_button, "Ok");
		}
		#endregion
		#region Can Submit
		/// <summary>
		/// can submit on location button clicked
		/// </summary>
		private async void ButtonClicked()
		{
			try
			{
				// Every exit, including the early return for empty input and any swallowed
				// exception, passes through the finally that clears IsBusy.
				IsBusy = true;
				if (string.IsNullOrEmpty(LocationEntryText))
				{
					await Device.InvokeOnMainThreadAsync(async () =>
					{
						await NavService.AlertDialogAsync(Properties.AppResources.location_empty, "Alert", "OK").ConfigureAwait(false);
					}).ConfigureAwait(false);
					return;
				}
				var current = Connectivity.NetworkAccess;
				// Only full internet access is attempted; limited, local or unknown access all
				// take the network-error branch.
				if (current == NetworkAccess.Internet)
				{
					var locationDataSource = new LocationDataSource();
					var result = await locationDataSource.ValidateLocationCode(LocationEntryText).ConfigureAwait(false);
					// If proper location code scanned/entered
					if (result?.HttpStatusCode == (int)System.Net.HttpStatusCode.OK)
					{
						// The preference makes later launches skip this page through Init;
						// AppSettings holds the code for the current session.
						Preferences.Set("LocationCode", LocationEntryText);
						AppSettings.LocationCode = LocationEntryText;
						var appcenterToken = LocationEntryText;
						if (!string.IsNullOrEmpty(appcenterToken))
						{
							AppCenter.SetUserId(appcenterToken);
						}
						// The event dictionary is shared, so it is cleared first to keep earlier
						// keys out of this event.
						TrackEvent.dictEvent.Clear();
						TrackEvent.dictEvent.Add("Valid Location", LocationEntryText);
						TrackEvent.TrackThisEvent(TrackEvent.dictEvent);
						await NavService.NavigateTo<LoginPageViewModel>().ConfigureAwait(false);
                    }
                    else if (result != null && result?.HttpStatusCode == (int)System.Net.HttpStatusCode.NoContent)
                    {
						await Device.InvokeOnMainThreadAsync(async () =>
						{
							await NavService.AlertDialogAsync(Properties.AppResources.invalid_location, "Alert", "OK").ConfigureAwait(false);
						}).ConfigureAwait(false);
					}
					else
					{
						await Device.InvokeOnMainThreadAsync(async () =>
						{
							await NavService.AlertDialogAsync(Properties.AppResources.Unable_to_connect_to_the_server, "Alert", "OK").ConfigureAwait(false);
						}).ConfigureAwait(false);
					}
				}

				// No internet connection
                else
                {
					await Device.InvokeOnMainThreadAsync(async () =>
					{
						TrackEvent.dictEvent.Clear();
						TrackEvent.dictEvent.Add("Network Error", current.ToString());
						TrackEvent.TrackThisEvent(TrackEvent.dictEvent);
						await NavService.AlertDialogAsync(Properties.AppResources.network_connect_err, "Alert", "OK").ConfigureAwait(false);
					}).ConfigureAwait(false);          
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				IsBusy = false;
			}
		}
		#endregion

		#region Check Bratero Permissions on Android 12
		/// <summary>
		/// Check Bratero Permissions on Android 12
		/// </summary>
		/// <returns></returns>
		private async Task CheckBrateroPermissions()
		{
			if (Device.RuntimePlatform == "Android")
			{
				var isPermited = await DependencyService.Get<IPermissionLogic>().PermissionsCheck();
				if (!isPermited)
				{
					// Agreeing calls PermissionDeniedClose; cancelling leaves the app running
					// without the permissions.
					var result = await NavService.AlertAsync("Please accept permissions to continue.", "Notice", "Restart App", "CANCEL").ConfigureAwait(false);
					if (result)
					{
						await DependencyService.Get<IPermissionLogic>().PermissionDeniedClose();
					}
				}
			}
		}
		#endregion
	}
}
