/*
 * Lists the configured printers and starts either a config reset or a firmware update for one of
 * them. BuildPrinterList sorts the setups by FriendlyName, then sets each one's colours, image and
 * button flags by printer type before publishing the list. Both assigned commands look up a file
 * cross-reference record for the printer's PrinterId, copy its location and version onto the
 * PrinterSetup, and push ResetPrinterExecutePage modally with that same object. The execute page
 * reads IsFirwareUpdate, FilePath and PrinterId to pick, download and send the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CalroLix.DataSources;
using CalroLix.Pages;
using CalroLix.Properties;
using CalroLix.Services;
using SharedClasses.Model;
using SharedClasses.Utilities;
using SharedClasses.ViewModel;
using Xamarin.Forms;

namespace CalroLix.ViewModel
{
    /// <summary>
    /// Reset Printer View Model
    /// </summary>
    public class ResetPrinterViewModel : BaseViewModel
    {
        /// <summary>
        /// The cfl
        /// </summary>
        private readonly Lazy<ConfigFileLogic> cfl;

        /// <summary>
        /// The is checked
        /// </summary>
        private bool isChecked;

        /// <summary>
        /// The image source
        /// </summary>
        private string _ImageSource;

        /// <summary>
        /// The build linked printers
        /// </summary>
        private List<PrinterSetup> buildLinkedPrinters;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is checked.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is checked; otherwise, <c>false</c>.
        /// </value>
        public bool IsChecked
        {
            get => isChecked;
            // Calls OnPropertyChanged on every assignment, even when the value is unchanged.
            set
            {
                isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
            }
        }

        /// <summary>
        /// Gets or sets the image source.
        /// </summary>
        /// <value>
        /// The image source.
        /// </value>
        public string ImageSource
        {
            get => _ImageSource;
            set
            {
                _ImageSource = value;
                OnPropertyChanged(nameof(ImageSource));
            }
        }

        /// <summary>
        /// Gets or sets the build linked printers.
        /// </summary>
        /// <value>
        /// The build linked printers.
        /// </value>
        public List<PrinterSetup> BuildLinkedPrinters
        {
            get => buildLinkedPrinters;
            // List<T> raises no change events of its own, so the view picks up a new list only
            // through this setter, which is why BuildPrinterList assigns a complete list.
            set
            {
                buildLinkedPrinters = value;
                OnPropertyChanged(nameof(BuildLinkedPrinters));
            }
        }

        public ICommand ConfigSettingsCommand { get; set; }

        public ICommand FirmwareCommand { get; set; }

        public ICommand SendConfigCommand { get; set; }

        public ICommand SendFirmwareCommand { get; set; }

        public ICommand RebootCommand { get; set; }

        public ICommand SendZebraCommand { get; set; }

        public ICommand CheckedChangedCommand { get; set; }

        public ICommand ResetPageCommand { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResetPrinterViewModel" /> class.
        /// </summary>
        public ResetPrinterViewModel()
        {
            Title = AppResources.reset_flex_printer_header;
            IsBackButtonVisible = true;
            cfl = new Lazy<ConfigFileLogic>();
            BuildCommands();
        }

        /// <summary>
        /// Builds the commands.
        /// </summary>
        /// <returns></returns>
        private void BuildCommands()
        {
            // Each command receives the bound PrinterSetup as its parameter and changes that
            // object in place before passing it on.
            ResetPageCommand = new Command<PrinterSetup>(async obj =>
            {
                await ResetPage(obj);
            });

            FirmwareCommand = new Command<PrinterSetup>(async obj =>
            {
                await UpdateFirmware(obj);
            });
        }

        /// <summary>
        /// Initializes the asynchronous.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="arg">The value.</param>
        /// <returns></returns>
        public override async Task InitAsync<T>(T arg)
        {
            await BuildPrinterList();
        }

        /// <summary>
        /// Builds the printer list.
        /// </summary>
        /// <returns></returns>
        public async Task BuildPrinterList()
        {
            // OrderBy with the default string comparer sorts by the current culture, and ToList
            // yields a new list, which is later assigned whole to BuildLinkedPrinters.
            var printerSetup = await PrinterSetupDataSource.GetPrinterSetupAsync();

            printerSetup = printerSetup.OrderBy(p => p.FriendlyName).ToList();

            foreach (var printer in printerSetup)
            {
                // These defaults apply to every printer, and the switch below then overwrites the
                // image and the button flags by printer type.
                printer.Color = "#FFFFFF";
                printer.TextColor = "#007AC9";
                printer.ResetButtonVisible = false;

                switch (printer.PrinterType)
                {
                    case PrinterType.Bixolon:
                        printer.ImageSource = "bix.png";
                        printer.ResetButtonVisible = false;
                        printer.FeatureNotAvail = true;
                        break;
                    case PrinterType.Zebra:
                        printer.ImageSource = "zebra.png";
                        printer.ResetButtonVisible = true;
                        printer.FeatureNotAvail = false;
                        break;
                    case PrinterType.Brother:
                        // Only PrinterId decides the Brother image: the Brother4Inch id gets the
                        // 4-inch picture, and any other Brother id gets the standard one.
                        printer.ImageSource = printer.PrinterId == (int)PrinterSizeId.Brother4Inch ? "brother4inch.png" : "brother.png";
                        printer.ResetButtonVisible = true;
                        printer.FeatureNotAvail = false;
                        break;
                    default:
                        printer.ImageSource = "Icons.printerIcon.png";
                        printer.FeatureNotAvail = true;
                        printer.ResetButtonVisible = false;
                        break;
                }

                // This tests PrinterId alone, not PrinterType, so any setup whose id equals the
                // Brother2Inch value is checked, and every other setup is unchecked.
                printer.IsChecked = printer.PrinterId == (int)PrinterSizeId.Brother2Inch;
            }

            BuildLinkedPrinters = printerSetup;
        }

        /// <summary>
        /// Resets the page.
        /// </summary>
        /// <param name="printerSetup">The printer setup.</param>
        /// <returns></returns>
        private async Task ResetPage(PrinterSetup printerSetup)
        {
            // Must be false before the push, because ExecuteReset on the execute page sends the
            // config file when this flag is false and sends the firmware when it is true.
            printerSetup.IsFirwareUpdate = false;
            var printerFirmwareConfigXREF = await PrinterSetupDataSource.GetPrinterConfigXrefAsyn(printerSetup.PrinterId, "Config", "config");

            // When no record exists, the method returns without navigating, but the flag set above
            // stays on the shared PrinterSetup.
            if (printerFirmwareConfigXREF == null)
            {
                await ShowAlert("No config file available for this printer.");
                return;
            }

            // DownloadFile on the execute page passes FilePath to FileCheck as the source of the
            // file to fetch.
            printerSetup.FilePath = printerFirmwareConfigXREF.FileLocation;
            printerSetup.NewVersionToUpdate = printerFirmwareConfigXREF.FileVersion;
            // The execute page's InitAsync receives this same object, chooses the file name from
            // its type and id, and downloads the file before enabling its reset command.
            await NavService.ModelPushAsync<ResetPrinterExecutePage, PrinterSetup>(printerSetup).ConfigureAwait(false);
        }

        /// <summary>
        /// Updates the firmware.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        private async Task UpdateFirmware(PrinterSetup obj)
        {
            // Set to true so the execute page picks the firmware file name in Init and sends it
            // through UpdateFirmwareToDevice.
            obj.IsFirwareUpdate = true;
            var printerFirmwareConfigXREF = await PrinterSetupDataSource.GetPrinterConfigXrefAsyn(obj.PrinterId, "Firmware", "firmware");

            if (printerFirmwareConfigXREF == null)
            {
                await ShowAlert("No firmware file available for this printer.");
                return;
            }

            obj.FilePath = printerFirmwareConfigXREF.FileLocation;
            obj.NewVersionToUpdate = printerFirmwareConfigXREF.FileVersion;
            await NavService.ModelPushAsync<ResetPrinterExecutePage, PrinterSetup>(obj).ConfigureAwait(false);
        }

        /// <summary>
        /// Shows the alert.
        /// </summary>
        /// <param name="msg">The MSG.</param>
        /// <returns></returns>
        private async Task ShowAlert(string msg)
        {
            // Runs the dialog on the main thread, so the alert works whichever thread the calling
            // command resumed on.
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                await NavService.AlertDialogAsync(msg, null, "OK");
            });
        }
    }
}
