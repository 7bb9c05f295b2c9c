using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using CalroLix.DataSources;
using CalroLix.Interfaces;
using CalroLix.Pages;
using CalroLix.Properties;
using CalroLix.Services;
using SharedClasses.CustomControls;
using SharedClasses.Model;
using SharedClasses.Services;
using SharedClasses.Utilities;
using SharedClasses.ViewModel;
using SharedClasses;
using SkiaSharp;
using Xamarin.Forms;

namespace CalroLix.ViewModel
{
    /// <summary>
    /// Reset Printer View Model
    /// </summary>
    public class ResetPrinterExecuteViewModel : BaseViewModel
    {
        /// <summary>
        /// The send brother text
        /// </summary>
        private string sendBrotherText;

        /// <summary>
        /// The send zebra text
        /// </summary>
        private string sendZebraText;

        /// <summary>
        /// The cfl
        /// </summary>
        private readonly Lazy<ConfigFileLogic> cfl;

        /// <summary>
        /// The file name
        /// </summary>
        private string fileName;

        /// <summary>
        /// The current printer setup
        /// </summary>
        private PrinterSetup currentPrinterSetup;

        /// <summary>
        /// The is enable command
        /// </summary>
        private bool _isEnableCommand = true;

        /// <summary>
        /// The is show indicator
        /// </summary>
        private bool _isShowIndicator;

        /// <summary>
        /// Gets or sets the send brother text.
        /// </summary>
        /// <value>
        /// The send brother text.
        /// </value>
        public string SendBrotherText
        {
            get => sendBrotherText;
            set => SetProperty(ref sendBrotherText, value);
        }

        /// <summary>
        /// Gets or sets the send zebra text.
        /// </summary>
        /// <value>
        /// The send zebra text.
        /// </value>
        public string SendZebraText
        {
            get => sendZebraText;
            set => SetProperty(ref sendZebraText, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is show indicator.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is show indicator; otherwise, <c>false</c>.
        /// </value>
        public bool IsShowIndicator
        {
            get => _isShowIndicator;
            set => SetProperty(ref _isShowIndicator, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is enable command.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is enable command; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnableCommand
        {
            get => _isEnableCommand;
            set => SetProperty(ref _isEnableCommand, value);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is silent execute.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is silent execute; otherwise, <c>false</c>.
        /// </value>
        public bool IsSilentExecute { get; set; }

        /// <summary>
        /// Gets or sets the back command.
        /// </summary>
        /// <value>
        /// The back command.
        /// </value>
        public Command BackCommand { get; set; }

        /// <summary>
        /// Gets or sets the reset printer command.
        /// </summary>
        /// <value>
        /// The reset printer command.
        /// </value>
        public ICommand ResetPrinterCommand { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResetPrinterExecuteViewModel" /> class.
        /// </summary>
        public ResetPrinterExecuteViewModel()
        {
            cfl = new Lazy<ConfigFileLogic>();
            BuildCommands();
        }

        /// <summary>
        /// Initializes the specified value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="arg">The value.</param>
        public void Init<T>(T arg)
        {
            // Arg is expected to be a printer setup object
            if (arg is PrinterSetup printerSetup)
            {
                currentPrinterSetup = printerSetup;

                // PrinterId 4 picks the first Brother file pair; this branch stands apart from the
                // chain below, so a later match can still overwrite fileName.
                if (currentPrinterSetup.PrinterType == PrinterType.Brother && currentPrinterSetup.PrinterId == (int)PrinterSizeId.Brother2Inch)
                {
                    fileName = currentPrinterSetup.IsFirwareUpdate ? cfl.Value.BrotherFirmwareFileName : cfl.Value.BrotherConfigFileName;
                }

                // PrinterId 5 picks the 4-inch Brother files. The else-if means the Zebra check
                // runs only when this condition is false; a Brother printer with any other id
                // leaves fileName unset.
                if (currentPrinterSetup.PrinterType == PrinterType.Brother && currentPrinterSetup.PrinterId == (int)PrinterSizeId.Brother4Inch)
                {
                    fileName = currentPrinterSetup.IsFirwareUpdate ? cfl.Value.Brother4FirmwareFileName : cfl.Value.Brother4InchConfigFileName;
                }
                else if (currentPrinterSetup.PrinterType == PrinterType.Zebra)
                {
                    fileName = cfl.Value.ZebraFileName;
                }
            }
        }

        /// <summary>
        /// Initializes the asynchronous.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="arg">The value.</param>
        /// <returns></returns>
        public override async Task InitAsync<T>(T arg)
        {
            // Init runs first because DownloadFile reads fileName and currentPrinterSetup, which
            // only Init assigns.
            Init(arg);

            if (arg is PrinterSetup)
            {
                // The download runs only for a PrinterSetup argument; with any other argument
                // currentPrinterSetup may still be null, and DownloadFile would dereference it.
                await DownloadFile();
            }
        }

        /// <summary>
        /// Downloads the file.
        /// </summary>
        /// <returns></returns>
        private async Task DownloadFile() 
        {
            SendBrotherText = "File downloading..";
            IsShowIndicator = true;
            IsEnableCommand = false;
            // The indicator and command flags are restored once the file check finishes.
            await cfl.Value.FileCheck(currentPrinterSetup.FilePath, fileName);

            // Commands are re-enabled only after the file is present, so a reset cannot start
            // against a missing local file.
            IsShowIndicator = false;
            IsEnableCommand = true;
        }

        /// <summary>
        /// Builds the commands.
        /// </summary>
        /// <returns></returns>
        private async Task BuildCommands()
        {
            // Back closes the modal page without animation.
            BackCommand = new Command(async () => await BackAction());

            // The handler is async void inside Command, so exceptions from ExecuteReset that are
            // not caught below are not observed by the caller.
            ResetPrinterCommand = new Command(async () =>
            {
                // Brother Printer
                SendBrotherText = "Updating..";
                IsShowIndicator = true;

                await ExecuteReset();
            });
        }

        /// <summary>
        /// Executes the reset.
        /// </summary>
        /// <returns></returns>
        private async Task ExecuteReset() 
        {
            // Brother and Zebra are checked separately. A null setup or any other printer type
            // sends nothing and only hides the indicator.
            if (currentPrinterSetup?.PrinterType == PrinterType.Brother)
            {
                if(currentPrinterSetup.IsFirwareUpdate) 
                {
                    await SendBrotherFirmware();
                }
                else
                {
                    //update printer configuration
                    await SendBrotherConfig(currentPrinterSetup);
                }
            }

            if (currentPrinterSetup?.PrinterType == PrinterType.Zebra)
            {
                // Update printer configuration
                await SendZebra(currentPrinterSetup);
            }

            // The indicator is cleared here even though each send path has already popped the
            // page.
            IsShowIndicator = false;
        }

        /// <summary>
        /// Sends the brother firmware.
        /// </summary>
        /// <returns></returns>
        private async Task SendBrotherFirmware() 
        {
            try
            {
                // PrinterIds 4 and 5 send the firmware file chosen in Init. Any other Brother id
                // skips straight to the delay and closes the page without sending anything.
                if(currentPrinterSetup.PrinterId == (int)PrinterSizeId.Brother2Inch || currentPrinterSetup.PrinterId == (int)PrinterSizeId.Brother4Inch)  // TD - 2120
                {
                    // A 2000 ms pause runs before the firmware transfer starts.
                    await Task.Delay(2000).ConfigureAwait(true);

                    // The local path is FolderPath plus "/" plus the file name chosen in Init. The
                    // callback receives the device result and records it against the current
                    // setup.
                    await DependencyService.Get<IBluetoothCall>().UpdateFirmwareToDevice(cfl.Value.FolderPath + "/" + fileName, currentPrinterSetup, async obj =>
                    {
                        // In silent execution the stored setup is not updated, so the device is
                        // updated while the database record is left unchanged.
                        if (!IsSilentExecute) // AO - 18318: Config Reset silent execution fails
                        {
                            await PrinterConfigurationServices.Instance.UpdatePrinterSetupFirmware(obj, currentPrinterSetup);
                        }
                    });

                }

                // A 1800 ms pause runs before the page closes, whether or not firmware was sent.
                await Task.Delay(1800).ConfigureAwait(true);
                await BackAction();
            }
            catch (Exception)
            {
                // DisplayAlert must run on the UI thread. On failure the page stays open because
                // BackAction is inside the try.
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.printAlert, "Error sending information to printer.", "Ok").ConfigureAwait(false);
                });
            }
        }

        /// <summary>
        /// Sends the zebra.
        /// </summary>
        /// <param name="pValue">The p value.</param>
        /// <returns></returns>
        private async Task SendZebra(PrinterSetup pValue) 
        {
            try
            {
                // The trailing true is passed through to the Bluetooth implementation. The
                // callback persists the returned setup only when not silent.
                await DependencyService.Get<IBluetoothCall>().SendFilesToDevice(cfl.Value.FolderPath + "/" + fileName, pValue, async obj =>
                {
                    if (!IsSilentExecute) 
                    {
                        await PrinterConfigurationServices.Instance.UpdatePrinterSetupConfig(obj, currentPrinterSetup);
                    }
                }, true);
            }
            catch (Exception ex)
            {
                _ = ex;
                SendZebraText = "Error sending data to printer.";
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.printAlert, SendZebraText, "Ok").ConfigureAwait(false);
                });
            }

            // The page closes whether the send succeeded or failed, after any error alert.
            await BackAction();
        }

        /// <summary>
        /// Backs the action.
        /// </summary>
        /// <returns></returns>
        private async Task BackAction() => await NavService.ModelPopAsync(false);

        /// <summary>
        /// Downloads the brother configuration.
        /// </summary>
        /// <returns></returns>
        private async Task DownloadBrotherConfig()
        {
            // Builds the remote URL by appending the config file name to the config API base and
            // saves the file under that same name.
            var baseUrl = WebServices.UrlPrinterConfigAPI + cfl.Value.BrotherConfigFileName;
            await cfl.Value.FileCheck(baseUrl, cfl.Value.BrotherConfigFileName);

            // These two fixed URLs and file names are fetched in addition to the API-based files.
            await cfl.Value.FileCheck("https://printerfiles-dev.example/printerconfigfiles/TD-2120_main_VE11.blf", "TD-2120_main_VE11.blf");
            await cfl.Value.FileCheck("https://printerfiles-prod.example/printerconfigfiles/TD-2120N_ECL_VE10_U000412_4.blf", "TD-2120N_ECL_VE10_U000412_4.blf");
            await cfl.Value.FileCheck(WebServices.UrlPrinterConfigAPI + cfl.Value.Brother4InchConfigFileName, cfl.Value.Brother4InchConfigFileName);
        }

        /// <summary>
        /// Downloads the zebra command.
        /// </summary>
        /// <returns></returns>
        private async Task DownloadZebraCommand()
        {
            var baseUrl = WebServices.UrlPrinterConfigAPI + cfl.Value.ZebraFileName;
            await cfl.Value.FileCheck(baseUrl, cfl.Value.ZebraFileName);
        }

        /// <summary>
        /// Sends the brother configuration.
        /// </summary>
        /// <param name="pValue">The p value.</param>
        /// <returns></returns>
        private async Task SendBrotherConfig(PrinterSetup pValue)
        {
            try
            {
                // As in SendZebra, the callback saves the config result only when not silent.
                await DependencyService.Get<IBluetoothCall>().SendFilesToDevice(cfl.Value.FolderPath + "/" + fileName, pValue, async obj =>
                {
                    if (!IsSilentExecute)
                    {
                        await PrinterConfigurationServices.Instance.UpdatePrinterSetupConfig(obj, currentPrinterSetup);
                    }
                }, true);
            }
            catch (Exception ex)
            {
                _ = ex;
                SendBrotherText = "Error sending information to printer.";
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.printAlert, SendBrotherText, "Ok").ConfigureAwait(false);
                });
            }

            // The page always closes after the attempt, success or failure.
            await BackAction();
        }
    }
}
