/*
 * Reads version text from printers and stores firmware and config versions through
 * PrinterSetupDataSource, showing alerts when a reset is sent or fails. There is one shared
 * instance, created lazily. Its navService field is resolved the first time either Update method
 * runs and is then kept, and ShowAlert relies on it being set first. GetPrinterStatusDetails
 * parses a status reply with GetPrinterFirmwareVersion and saves the result.
 * CheckSumPrinterMediaSettings pulls a config version out of raw bytes. Each save passes its own
 * pattern of the three boolean flags, and the public methods other than GetPrinterFirmwareVersion
 * catch and discard exceptions from their main body.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using CalroLix.DataSources;
using CalroLix.Interfaces;
using CalroLix.Properties;
using SharedClasses.Model;
using SharedClasses.Utilities;

namespace SharedClasses.Services
{
    /// <summary>
    /// Printer configuration services.
    /// </summary>
    public class PrinterConfigurationServices
    {
        /// <summary>
        /// ExecutionAndPublication makes concurrent first reads of Instance run the private
        /// constructor once, and every caller gets the same object.
        /// </summary>
        private static readonly Lazy<PrinterConfigurationServices> instance = new Lazy<PrinterConfigurationServices>(() => new PrinterConfigurationServices(), LazyThreadSafetyMode.ExecutionAndPublication);

        /// <summary>
        /// Shared by every caller of the singleton and filled from DependencyService by the Update
        /// methods before they call ShowAlert.
        /// </summary>
        private INavService navService;

        private readonly Lazy<ConfigFileLogic> cfl = new Lazy<ConfigFileLogic>();

        private PrinterConfigurationServices()
        {
        }

        /// <summary>
        /// Gets instance.
        /// </summary>
        public static PrinterConfigurationServices Instance => instance.Value;

        /// <summary>
        /// Update printer.
        /// </summary>
        /// <param name="obj">Instance.</param>
        /// <param name="printer">Printer.</param>
        public async Task GetPrinterStatusDetails(object obj, PrinterSetup printer)
        {
            try
            {
                (string ProgVersion, string FirmwareVersion) = await GetPrinterFirmwareVersion(obj as string);

                if (printer != null)
                {
                    await PrinterSetupDataSource.SaveOrUpdatePrinterConfigSetup(new PrinterConfigSetup { FirmwareVersion = FirmwareVersion, MacAddress = printer.MacAddress, PrinterFirmware = ProgVersion }, true, false, false);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Splits the status on CRLF and takes the first line that holds ProgVer in any letter
        /// case. The first nine characters are dropped and the rest trimmed, so "ProgVer = 1.02.07"
        /// gives "1.02.07", and its digits joined give "10207". A matching line shorter than nine
        /// characters makes Remove throw.
        /// </summary>
        public async Task<(string ProgVersion, string FirmwareVersion)> GetPrinterFirmwareVersion(string prntStatus)
        {
            if (string.IsNullOrEmpty(prntStatus)) { return (string.Empty, string.Empty); }

            var strarr = prntStatus.Split("\r\n");

            string programVerInfo = strarr?.FirstOrDefault(v => v.Contains("ProgVer", StringComparison.OrdinalIgnoreCase));

            if (programVerInfo != null)
            {
                var programVersion = programVerInfo.Remove(0, 9).Trim();
                string versionNum = string.Empty;
                foreach (var ver in programVersion.ToArray())
                {
                    if (int.TryParse(ver.ToString(), out int num)) { versionNum += num.ToString(); }
                }

                // With no digits, or digits beyond int range, TryParse fails and the value becomes
                // "0"; leading zeros are lost, so "0.5" gives "5".
                int.TryParse(versionNum, out int parsedVersion);
                var firmwareVersion = parsedVersion.ToString();

                return (programVersion, firmwareVersion);
            }
            else
            {
                programVerInfo = strarr?.FirstOrDefault(v => v.Contains("_program_version", StringComparison.OrdinalIgnoreCase));//"1 = 30 PROGRAM_VERSION = V2.3.2"
                // For "1 = 30 PROGRAM_VERSION = V2.3.2" the first part is the text after the first
                // '=', "30 PROGRAM_VERSION = V2.3.2", and the second is the text after the last
                // 'V', "2.3.2". If no line matches, programVerInfo is null and this throws.
                return (programVerInfo.Remove(0, programVerInfo.IndexOf("=") + 1).Trim(), programVerInfo.Remove(0, programVerInfo.LastIndexOf("V") + 1).Trim());
            }
        }

        /// <summary>
        /// Update printer.
        /// </summary>
        /// <param name="obj">Instance.</param>
        /// <param name="printer">Printer.</param>
        public async Task UpdatePrinterSetupConfig(object obj, PrinterSetup printer)
        {
            string printerSetupStatus = "Reset command sent. Printer will power cycle.";

            try
            {
                if (navService == null)
                {
                    // Resolved on first use and kept in the shared field, because ShowAlert calls
                    // it.
                    navService = DependencyService.Get<INavService>();
                }

                if (printer != null && obj != null)
                {
                    // Brother printers are saved without this alert, while other types see it
                    // before the save runs.
                    if (printer.PrinterType != Utilities.PrinterType.Brother)
                    {
                        await ShowAlert(printerSetupStatus);
                    }

                    await PrinterSetupDataSource.SaveOrUpdatePrinterConfigSetup(new PrinterConfigSetup { ConfigVersion = printer.NewVersionToUpdate, MacAddress = printer.MacAddress, PrinterType = printer.PrinterType, PrinterId = printer.PrinterId }, false, false, true);
                    return;
                }

                // Reached when printer or obj is null; an exception thrown in the try shows no
                // alert.
                printerSetupStatus = "Reset failed. Ensure printer is on and paired to your mobile device.";
                await ShowAlert(printerSetupStatus);
            }
            catch (Exception)
            {
                printerSetupStatus = "Reset failed. Ensure printer is on and paired to your mobile device.";
            }
        }


        /// <summary>
        /// Update printer.
        /// </summary>
        /// <param name="obj">Instance.</param>
        /// <param name="printer">Printer.</param>
        public async Task UpdatePrinterSetupFirmware(object obj, PrinterSetup printer)
        {
            string firmwareUpdateStatus = string.Empty;

            try
            {
                if (navService == null)
                {
                    navService = DependencyService.Get<INavService>();
                }

                if (printer != null && obj != null)
                {
                    int isSuccess = await PrinterSetupDataSource.SaveOrUpdatePrinterConfigSetup(new PrinterConfigSetup { FirmwareVersion = printer.NewVersionToUpdate, MacAddress = printer.MacAddress }, false, true, false);

                    // A saved count above 0 picks the success text, and 0 or less picks the
                    // failure text.
                    firmwareUpdateStatus = isSuccess > 0 ? "Reset command sent. Printer will power cycle." : "Reset failed. Ensure printer is on and paired to your mobile device.";
                    // The return still runs the finally block, which alerts only on failure text,
                    // so success shows nothing.
                    return;
                }

                firmwareUpdateStatus = "Reset failed. Ensure printer is on and paired to your mobile device.";
            }
            catch (Exception)
            {
                firmwareUpdateStatus = "Reset failed. Ensure printer is on and paired to your mobile device.";
            }
            finally
            {
                if (firmwareUpdateStatus.Contains("Reset failed"))
                {
                    // This await is outside the catch, so an exception from the alert reaches the
                    // caller.
                    await ShowAlert(firmwareUpdateStatus);
                }
            }
        }

        public async Task CheckSumPrinterMediaSettings(object obj, PrinterSetup printer, byte[] pms = null)
        {
            try
            {
                // Decodes the bytes as UTF-8, splits on NUL characters and keeps the first segment
                // that contains the marker; a null pms throws inside the try, so nothing is saved.
                string programVerInfo = Encoding.UTF8.GetString(pms).Split('\0').FirstOrDefault(e => e.Contains("Bratero"));
                if (programVerInfo != null)
                {
                    // Keeps the text after the first lowercase v. With no v, IndexOf gives -1 and
                    // the whole segment is kept, and "Bratero v3.1" gives "3.1".
                    var progVer = programVerInfo.Remove(0, programVerInfo.IndexOf("v") + 1);

                    if (!string.IsNullOrWhiteSpace(progVer))
                    {
                        await PrinterSetupDataSource.SaveOrUpdatePrinterConfigSetup(new PrinterConfigSetup { MacAddress = printer.MacAddress, ConfigVersion = progVer }, false, false, true);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private async Task ShowAlert(string msg)
        {
            // Dialogs must run on the UI thread, so the call is marshalled there and awaited
            // before the caller goes on.
            await Device.InvokeOnMainThreadAsync(async () =>
                        {
                            await navService.AlertDialogAsync(msg, AppResources.printAlert, "Ok");
                        });
        }
    }
}
