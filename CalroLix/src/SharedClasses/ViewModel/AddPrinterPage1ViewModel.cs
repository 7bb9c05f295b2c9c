/*
 * Drives the first printer-setup screen. RefreshCommand resolves the platform Bluetooth service,
 * checks the connection, and fills PairedList and AvailableList with PrinterSetup entries while
 * ShowIndicator shows progress. Choosing a paired entry through SelectedPair fills in default
 * template, label type, media and darkness values, then hands the entry to the printer edit screen
 * through AppSettings.NavArg. Choosing an available entry cancels scanning for it. The resolved
 * Bluetooth service is kept in a field and dropped when the connection check fails, so the next
 * refresh resolves it again.
 */
using CalroLix.Interfaces;
using CalroLix.Properties;
using SharedClasses.DataSources;
using SharedClasses.Model;
using SharedClasses.ViewModel;
using System;
using System.Collections.ObjectModel;
using CalroLix.DataSources;
using SharedClasses.Utilities;
using System.Windows.Input;
using Xamarin.Forms;
using System.Linq;
using Xamarin.Essentials;

namespace SharedClasses.ViewModel
{
    public class AddPrinterPage1ViewModel : BaseViewModel
    {
        public AddPrinterPage1ViewModel()
        {
            RefreshCommand = new Command(RefreshList);
            // The blue header is shown only when an active printer setup already exists.
            IsVisibleBlueHeader = PrinterSetupDataSource.GetActivePrinterSetup() != null;
        }

        public ICommand RefreshCommand { get; }

        ObservableCollection<PrinterSetup> pairedList;
        public ObservableCollection<PrinterSetup> PairedList
        {
            get { return pairedList; }
            set
            {
                pairedList = value;
                OnPropertyChanged(nameof(PairedList));
            }
        }

        private ObservableCollection<PrinterSetup> _availableList;
        public ObservableCollection<PrinterSetup> AvailableList
        {
            get => _availableList;
            set => SetProperty(ref _availableList, value);
        }

        private bool _showIndicator;
        public bool ShowIndicator
        {
            get => _showIndicator;
            set => SetProperty(ref _showIndicator, value);
        }

        private IBluetoothCall bluetooth;

        PrinterSetup selectedPair;
        public PrinterSetup SelectedPair
        {
            get { return selectedPair; }
            set
            {
                selectedPair = value;
                // AddPrinter is async void, so the setter does not wait for navigation to finish.
                // A null value makes AddPrinter return at once.
                AddPrinter(value);
                OnPropertyChanged(nameof(SelectedPair));
            }
        }

        PrinterSetup selectedAvailablePair;
        public PrinterSetup SelectedAvailablePair
        {
            get { return selectedAvailablePair; }
            set
            {
                selectedAvailablePair = value;
                if (value != null)
                {
                    // Picking an available device stops the scan for that device; with bluetooth
                    // null, as before RefreshList runs or after its check failed, there is no scan.
                    bluetooth?.CancelScanning(value);
                }

                OnPropertyChanged(nameof(SelectedAvailablePair));
            }
        }
        /// <summary>
        /// True only when running on Android.
        /// </summary>
        public bool iOSVisiblity
        {
            get
            {
                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
                {
                    return true;
                }

                return false;
            }
        }

        public override void Init()
        {
            Title = AppResources.printer;
            IsBackButtonVisible = true;
        }

        /// <summary>
        /// Every step runs in one try block with an empty catch. Any exception, such as one from an
        /// empty template, label type or media list, ends the method without navigating.
        /// </summary>
        private async void AddPrinter(PrinterSetup ps)
        {
            try
            {
                if (ps == null)
                    return;

                ps.FriendlyName = ps.PrinterName;
                // Each default is the first row of its table.
                ps.LabelTemplateId = LabelTemplateDataSource.GetAllLabelTemplateStatic().FirstOrDefault().LabelTemplateId;
                ps.LabelTypeId = LabelTypeDataSource.getAllLabelType().FirstOrDefault().LabelTypeId;
                ps.MediaTypeId = MediaTypeDataSource.GetMediaType().FirstOrDefault().MediaTypeId;
                ps.MacAddress = ps.MacAddress;
                ps.IsActive = 1;
                ps.PrinterType = ps.GetPrinterType();
                ps.IsAddingNewPrinter = true;
                ps.PrinterId = (int)ps.GetPrinterId();
                // Brother printers start at darkness 15; Zebra, Bixolon and every other type start
                // at 8.
                switch (ps.PrinterType)
                {
                    case PrinterType.Brother:
                        ps.MediaDarkness = 15;
                        break;
                    case PrinterType.Zebra:
                        ps.MediaDarkness = 8;
                        break;
                    case PrinterType.Bixolon:
                        ps.MediaDarkness = 8;
                        break;
                    default:
                        ps.MediaDarkness = 8;
                        break;
                }
                // The entry travels through the shared NavArg rather than the navigation
                // parameter, which is passed as null.
                AppSettings.NavArg = ps;
                await NavService.NavigateTo<EditPrinterViewModel, PrinterSetup>(null).ConfigureAwait(false);
            }
            catch (Exception)
            {

            }
        }

        private async void RefreshList()
        {
            // Cleared on an exception, on the Android connection failure, on iOS once the lists
            // are set, and otherwise by GetActionCallBack.
            ShowIndicator = true;

            try
            {
                if (bluetooth == null)
                {
                    // Resolved once and reused. The callback lets the service clear the progress
                    // indicator.
                    bluetooth = DependencyService.Get<IBluetoothCall>();
                    bluetooth.InvokeNextLabelToPrint = GetActionCallBack;
                }

                // Only Android stops here when not connected; on other platforms the device lists
                // are still queried.
                if (!bluetooth.IsConnected() && Device.RuntimePlatform == Device.Android)
                {
                    await NavService.AlertDialogAsync(AppResources.no_bluetooth, "Bluetooth Alert", "OK").ConfigureAwait(false);
                    bluetooth = null;
                    ShowIndicator = false;
                    return;
                }

                // Get list of "paired" devices
                // Resumes on the calling UI thread, which shows the alert and updates the lists.
                var pairedDevices = await bluetooth.ViewPairedDevices().ConfigureAwait(true);
                // A null result becomes an empty list, so the count check below always works on a
                // list.
                PairedList = pairedDevices ?? new ObservableCollection<PrinterSetup>();

                if (PairedList.Count == 0)
                {
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        await NavService.AlertDialogAsync(AppResources.ios_bluetooth_settings, "iOS Alert", "OK").ConfigureAwait(false);
                        // After the alert's ConfigureAwait(false), the code may no longer be on
                        // the UI thread, so opening the settings is posted to the main thread.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            bluetooth.RedirectSettings();
                        });
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Alert", AppResources.no_printers_found, "Ok").ConfigureAwait(false);
                    }
                }

                AvailableList = bluetooth.ViewAvailableDevices();
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    ShowIndicator = false;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                ShowIndicator = false;
            }
        }

        /// <summary>
        /// Assigned to the service's InvokeNextLabelToPrint in RefreshList. It clears the indicator
        /// whenever the service invokes it.
        /// </summary>
        private void GetActionCallBack()
        {
            ShowIndicator = false;
        }
    }
}
