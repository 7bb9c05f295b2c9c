/*
 * Backs a printer-maintenance screen that downloads configuration, reboot and Zebra files from the
 * printer-config web API and sends them to the active printer over Bluetooth. Download commands
 * call ConfigFileLogic.FileCheck, which saves into its FolderPath, and then show
 * ConfigFileLogic.totalFileSize in bound text properties. Send commands read those saved files
 * back and pass them, with the printer setup, to the platform IBluetoothCall service. Files must
 * therefore be downloaded before they can be sent.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using CalroLix.DataSources;
using CalroLix.Interfaces;
using SharedClasses.Model;
using SharedClasses.Utilities;
using Xamarin.Forms;

namespace SharedClasses.ViewModel
{
    public class BrotherSettingsViewModel : BaseViewModel
    {
        string _confFileText;
        string _firmwareFileText;
        string _sendConfigLabelText;
        string _rebootPrinterText;
        string _sendZebraText;
        /// <summary>
        /// Lazy with true is thread-safe and creates one ConfigFileLogic on first use. All
        /// downloads share that instance, so totalFileSize is read right after each awaited
        /// FileCheck.
        /// </summary>
        private readonly Lazy<ConfigFileLogic> cfl;
        /// <summary>
        /// Read once when the view model is built, so a printer made active later is not picked up
        /// by this instance.
        /// </summary>
        readonly PrinterSetup ps = PrinterSetupDataSource.GetActivePrinterSetup();

        /// <summary>
        /// Config file size
        /// </summary>
        public string ConfFileText
        {
            get
            {
                return _confFileText;
            }
            set
            {
                SetProperty(ref _confFileText, value);
            }
        }

        public BrotherSettingsViewModel()
        {
            cfl = new Lazy<ConfigFileLogic>(true);
            // BuildCommands also sets the initial status texts that are shown before any command
            // runs.
            BuildCommands();
        }

        /// <summary>
        /// Firmware file size
        /// </summary>
        public string FirmwareFileText
        {
            get
            {
                return _firmwareFileText;
            }
            set
            {
                SetProperty(ref _firmwareFileText, value);
            }
        }

        /// <summary>
        /// Text when sending config
        /// </summary>
        public string SendConfigLabelText
        {
            get
            {
                return _sendConfigLabelText;
            }
            set
            {
                SetProperty(ref _sendConfigLabelText, value);
            }
        }

        /// <summary>
        /// Text of Reset printer
        /// </summary>
        public string RebootPrinterText
        {
            get
            {
                return _rebootPrinterText;
            }
            set
            {
                SetProperty(ref _rebootPrinterText, value);
            }
        }

        public string SendZebraText
        {
            get
            {
                return _sendZebraText;
            }
            set
            {
                SetProperty(ref _sendZebraText, value);
            }
        }

        public ICommand ConfigSettingsCommand { get; set; }

        public ICommand FirmwareCommand { get; set; }

        public ICommand SendConfigCommand { get; set; }

        public ICommand SendFirmwareCommand { get; set; }

        public ICommand RebootCommand { get; set; }

        public ICommand SendZebraCommand { get; set; }

        /// <summary>
        /// Construct the commands
        /// </summary>
        void BuildCommands()
        {
            ConfigSettingsCommand = new Command(async () =>
            {
                // The order matters because DownloadConfig replaces ConfFileText and the next two
                // downloads append to it. The result reads, for example, "1 of 3: 1024 bytes. 2 of
                // 3: 16 bytes. 3 of 3: 512 bytes."
                await DownloadConfig().ConfigureAwait(true);
                await DownloadRebootCommand().ConfigureAwait(true);
                await DownloadZebraCommand().ConfigureAwait(true);
            });

            FirmwareCommand = new Command(async () =>
            {
                await DownloadFirmware().ConfigureAwait(true);
            });

            SendConfigCommand = new Command(async () =>
            {
                // The reboot command is sent after the config file; both read files saved by
                // ConfigSettingsCommand.
                await SendConfig().ConfigureAwait(true);
                await SendRebootCommand().ConfigureAwait(true);
            });

            SendFirmwareCommand = new Command(async () =>
            {
            });

            RebootCommand = new Command(async () =>
            {
                await SendRebootCommand().ConfigureAwait(true);
            });

            SendZebraCommand = new Command(async () =>
            {
                await SendZebra().ConfigureAwait(true);
            });

            ConfFileText = "File Size is:";
            SendConfigLabelText = "Push to send";
            RebootPrinterText = "This will reboot your brother printer.";
        }

        /// <summary>
        /// Download Config File
        /// </summary>
        async Task DownloadConfig()
        {
            var url = WebServices.UrlPrinterConfigAPI + cfl.Value.BrotherConfigFileName;
            await cfl.Value.FileCheck( url, cfl.Value.BrotherConfigFileName).ConfigureAwait(true);
            // If the download failed, totalFileSize still holds the previous download's size, or
            // zero if there was none, so this text does not reveal the failure.
            ConfFileText = string.Format(CultureInfo.InvariantCulture, "1 of 3: {0} bytes.", cfl.Value.totalFileSize);
        }

        /// <summary>
        /// Download Reboot Command
        /// </summary>
        async Task DownloadRebootCommand()
        {
            // The server name is written as a literal here, while the local name comes from
            // BrotherRebootFileName; both are "Reboot.bin".
            var url = WebServices.UrlPrinterConfigAPI + "Reboot.bin";
            await cfl.Value.FileCheck(url, cfl.Value.BrotherRebootFileName).ConfigureAwait(true);
            ConfFileText += string.Format(CultureInfo.InvariantCulture, " 2 of 3: {0} bytes.", cfl.Value.totalFileSize);
        }

        /// <summary>
        /// Download Zebra Command
        /// </summary>
        async Task DownloadZebraCommand()
        {
            var url = WebServices.UrlPrinterConfigAPI + cfl.Value.ZebraFileName;
            await cfl.Value.FileCheck(url, cfl.Value.ZebraFileName).ConfigureAwait(true);
            ConfFileText += string.Format(CultureInfo.InvariantCulture, " 3 of 3: {0} bytes.", cfl.Value.totalFileSize);
        }

        /// <summary>
        /// Send Config File
        /// </summary>
        async Task SendConfig()
        {
            try
            {
                string file = cfl.Value.FolderPath + "/" + cfl.Value.BrotherConfigFileName;
                // DependencyService resolves the platform's IBluetoothCall. Its result is shown as
                // the number of bytes sent, and any exception replaces the label with an error
                // message.
                var byteSent = await DependencyService.Get<IBluetoothCall>().SendFilesToDevice(file, ps);
                SendConfigLabelText = string.Format(CultureInfo.InvariantCulture, "File Sent: {0} bytes", byteSent);
            }
            catch (Exception)
            {
                SendConfigLabelText = "Error sending file.";
            }
        }

        /// <summary>
        /// Download Firmware File
        /// </summary>
        async Task DownloadFirmware()
        {
            // The server file name differs from the local one: the download is saved under
            // BrotherFirmwareFileName.
            var url = WebServices.UrlPrinterConfigAPI + "TD-2120NECL-SETTING.bin";
            await cfl.Value.FileCheck(url, cfl.Value.BrotherFirmwareFileName).ConfigureAwait(true);
            FirmwareFileText = string.Format(CultureInfo.InvariantCulture, "File Size: {0} bytes", cfl.Value.totalFileSize);
        }

        /// <summary>
        /// Send Firmware File
        /// </summary>
        async Task SendFirmware()
        {
            string file = cfl.Value.FolderPath + "/" + cfl.Value.BrotherFirmwareFileName;
            SendConfigLabelText = await DependencyService.Get<IBluetoothCall>().SendFilesToDevice(file, ps);
            FirmwareFileText = string.Format(CultureInfo.InvariantCulture, "File Size: {0} bytes", cfl.Value.totalFileSize);
        }

        /// <summary>
        /// Send Reboot Command
        /// </summary>
        async Task SendRebootCommand()
        {
            try
            {
                string file = cfl.Value.FolderPath + "/" + cfl.Value.BrotherRebootFileName;
                await DependencyService.Get<IBluetoothCall>().SendFilesToDevice(file, ps);
                RebootPrinterText = "Reboot Command sent";
            }
            catch (Exception)
            {
                RebootPrinterText = "Error rebooting device";
            }
        }

        /// <summary>
        /// Send Zebra Command
        /// </summary>
        async Task SendZebra()
        {
            try
            {
                // Sends the saved Zebra file to the same active printer; errors only change
                // SendZebraText.
                string file = cfl.Value.FolderPath + "/" + cfl.Value.ZebraFileName;
                await DependencyService.Get<IBluetoothCall>().SendFilesToDevice(file, ps);
                SendZebraText = "Zebra Command sent";
            }
            catch (Exception)
            {
                SendZebraText = "Error sending info to zebra";
            }
        }
    }
}
