/*
 * Collects extension methods used across the app: path and string helpers, a response-log writer,
 * registration of pages that need a data refresh, classification of a PrinterSetup by name into
 * type, size id and DPI, and loading of embedded resource bytes. The printer helpers build on each
 * other. GetPrinterId and GetPrinterDpi read PrinterType, and GetPrinterDpi also reads PrinterId,
 * so those properties must be filled in first, in that order.
 */
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using CalroLix;
using CalroLix.Interfaces;
using CalroLix.LiteViews;
using CalroLix.Pages;
using SharedClasses.CustomControls;
using SharedClasses.Model;
using SharedClasses.Utilities;
using SharedClasses.ViewModel;
using Xamarin.Forms;

namespace SharedClasses.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// All application level extensions defined below.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// set the icon image in a popup cs files.
        /// </summary>
        /// <param name="iconName">imag name.</param>
        /// <returns>string.</returns>
        public static string SetImageSource(this string iconName)
        {
            // Joins the icon folder and the name with a slash using invariant culture, so
            // "printIcon.png" gives ImageCollection.FolderPathIcon followed by "/printIcon.png".
            return string.Format(CultureInfo.InvariantCulture, "{0}/{1}", ImageCollection.FolderPathIcon, iconName);
        }

        /// <summary>
        /// Hash the missing hexacode color.
        /// </summary>
        /// <param name="param">param file.</param>
        /// <returns>string.</returns>
        public static string SetHashForMissingHexacode(this string param)
        {
            // Prefixes '#' only when the text is non-blank and does not already start with it. For
            // example "ABC" becomes "#ABC", while "#ABC" and blank input come back unchanged.
            return !string.IsNullOrWhiteSpace(param) && param.IndexOf('#') != 0 ? param.Insert(0, "#") : param;
        }

        /// <summary>
        /// Numbers the validator.
        /// </summary>
        /// <param name="value">param file.</param>
        /// <returns>string.</returns>
        public static string NumberValidator(this string value)
        {
            if (null == value)
            {
                return value;
            }

            // Leading zeros are removed first; then, if any non-digit remains, exactly one
            // trailing character is dropped. For example "0012" gives "12", and "12x" gives "12".
            value = value.TrimStart('0');
            return !value.ToCharArray().All(x => char.IsDigit(x)) ? value.Remove(value.Length - 1) : value;
        }

        public static async Task WriteResponseLog(this string value, string fileName, bool clearFile = false)
        {
            // Blank text writes nothing, so no empty log file is created.
            if (string.IsNullOrWhiteSpace(value))
            {
                return;
            }
        
            try
            {
                string outputFolder;
                // Follows the same folder rule as ConfigFileLogic.FolderPath but without the
                // subfolder: Library beside Documents on iOS, and Documents on other platforms.
                if (Device.RuntimePlatform == "iOS")
                {
                    outputFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                    outputFolder = Path.Combine(outputFolder, "..", "Library");
                }
                else
                {
                    outputFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                }

                // clearFile replaces the file's content; otherwise the text is appended, creating
                // the file if it is absent. Write errors are caught and ignored.
                if (clearFile)
                {
                    await File.WriteAllTextAsync(outputFolder + "/" + fileName, value, Encoding.UTF8).ConfigureAwait(false);
                    return;
                }

                await File.AppendAllTextAsync(outputFolder + "/" + fileName, value, Encoding.UTF8).ConfigureAwait(false);
            }
            catch(Exception )
            {
            }     
        }

        public static void AddPagesToRefresh(this List<Type> types)
        {
            // Each page type is added only if it is not already present, so repeated calls leave
            // one entry per type.
            if(!types.Any(lt=>lt.Equals(typeof(LiteLabelView))))
            {
                types.Add(typeof(LiteLabelView));
            }

            if (!types.Any(lt => lt.Equals(typeof(BatchPage))))
            {
                types.Add(typeof(BatchPage));
            }

            if (!types.Any(lt => lt.Equals(typeof(LabelPage))))
            {
                types.Add(typeof(LabelPage));
            }
        }

        public static PrinterType GetPrinterType(this PrinterSetup printer)
        {
            // The checks ignore case and run in order. A name containing "TD" is Brother even if
            // it also contains "SLP", and a name matching neither is Zebra.
            if (printer.PrinterName.IndexOf("TD", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return PrinterType.Brother;
            }

            if (printer.PrinterName.IndexOf("SLP", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return PrinterType.Bixolon;
            }

            return PrinterType.Zebra;
        }

        public static PrinterDpi GetPrinterDpi(this PrinterSetup printer)
        {
            // Only a Brother printer whose PrinterId equals the Brother4Inch size id gets the
            // 4-inch DPI; every other printer gets the default.
            if (printer.PrinterType == PrinterType.Brother && printer.PrinterId == (int)PrinterSizeId.Brother4Inch)
            {
                return PrinterDpi.Brother4Inches;
            }

            return PrinterDpi.DefaultDpi;
        }

        public static PrinterSizeId GetPrinterId(this PrinterSetup printer)
        {
           // Model strings here are matched case-sensitively, unlike in GetPrinterType. Every
           // Zebra maps to Zebra2Inch, and a Bixolon whose name contains "DX420" gives
           // Bixolon4Inch.
           if(printer.PrinterType == PrinterType.Brother && printer.PrinterName.IndexOf("TD-2120") >= 0)
            {
                return PrinterSizeId.Brother2Inch;
            }
            else if (printer.PrinterType == PrinterType.Brother && printer.PrinterName.IndexOf("TD-4550") >= 0)
            {
                return PrinterSizeId.Brother4Inch;
            }
            else if (printer.PrinterType == PrinterType.Zebra)
            {
                return PrinterSizeId.Zebra2Inch;
            }

            return (printer.PrinterType == PrinterType.Bixolon && printer.PrinterName.IndexOf("DX420") >= 0) ? PrinterSizeId.Bixolon4Inch : PrinterSizeId.Bixolon2Inch;
        }

        public static async Task<byte[]> GetByteArrayFromResourceFile(this PrinterSetup ps, string fileName)
        {
            byte[] aBytes = null;
            try
            {
                Assembly assm = Assembly.GetAssembly(typeof(App));

                // Takes the first manifest resource whose name contains fileName, ignoring case.
                // If none matches or reading fails, the exception is swallowed and null is
                // returned.
                var resourceName = assm.GetManifestResourceNames().FirstOrDefault(f => f.Contains(fileName, StringComparison.InvariantCultureIgnoreCase));

                using var stream = assm.GetManifestResourceStream(resourceName);
                aBytes = new byte[stream.Length];
                _ = await stream.ReadAsync(aBytes, 0, aBytes.Length);
            }
            catch (Exception)
            {
            }

            return aBytes;
        }
    }
}
