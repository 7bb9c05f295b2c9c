/*
 * Downloads printer configuration and firmware files over REST and stores them in a per-platform
 * folder so they can be sent to a printer later. FileCheck resolves the IRestCall service from
 * IocServiceProvider on first use, downloads the bytes, records their length in totalFileSize and
 * writes them under FolderPath with the given name. The public file-name fields give callers the
 * names to download under and to read back. IocServiceProvider.RegisterIocServices must have run
 * before the first download.
 */
using System;
using System.Threading.Tasks;
using SharedClasses.ViewModel;
using Xamarin.Forms;
using System.IO;
using CalroLix.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using CalroLix.DataSources;

namespace SharedClasses.Utilities
{
    public class ConfigFileLogic
    {
        private IRestCall restCall;
        /// <summary>
        /// The size in bytes of the latest successful download.
        /// </summary>
        public long totalFileSize;
        private readonly string FolderName = "BrotherFiles";
        public readonly string BrotherConfigFileName = "Brother_Factory_Default.blf";
        public readonly string BrotherFirmwareFileName = "Brother_TD-2120_Firmware.blf";
        public readonly string BrotherRebootFileName = "Reboot.bin";
        public readonly string ZebraFileName = "Zebra_Factory_Default.txt";
        public readonly string Brother4InchConfigFileName = "Brother_4_Factory_Default.blf";
        public readonly string Brother4FirmwareFileName = "Brother_4_Firmware.blf";

        /// <summary>
        /// Sets the folder path.
        /// </summary>
        /// <value>The folder path.</value>
        public string FolderPath
        {
            // Recomputed on every read. On iOS the folder sits in Library beside Documents
            // (Documents/../Library/BrotherFiles); on other platforms it is
            // Documents/BrotherFiles.
            get
            {
                string folderPath;

                if (Device.RuntimePlatform == "iOS")
                {
                    folderPath = Path.Combine( Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "..", "Library"), FolderName);
                }
                else
                {
                    folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), FolderName);
                }

                return folderPath;
            }
        }

        /// <summary>
        /// Downloads the file from the server and saves it locally.
        /// </summary>
        public async Task FileCheck(string url, string filename)
        {
            // Any failure, including the empty-data exception thrown below, is caught and ignored,
            // so callers get no signal beyond totalFileSize.
            try
            {
                // Strips URL-encoded CR LF pairs, so a URL that picked up a trailing line break
                // still resolves.
                url = url.Replace("%0D%0A", "");
                if (!Directory.Exists(FolderPath))
                {
                    Directory.CreateDirectory(FolderPath);
                }

                // The service is resolved once and cached in the field; if GetService returns null
                // the download is skipped without error.
                if (restCall == null)
                {
                    restCall = (IRestCall)IocServiceProvider.ServiceProvider.GetService(typeof(IRestCall));
                }

                if (restCall !=null)
                {
                    var t = await restCall.DownloadFileAsync(url).ConfigureAwait(false);
                    if(t == null || t.Length == 0)
                    {
                        throw new Exception("No data returned, unable to save file");
                    }

                    // Set only after a non-empty download, so after a failed download the field
                    // still holds the previous file's size.
                    totalFileSize = t.Length;

                    await File.WriteAllBytesAsync(FolderPath + "/" + filename, t).ConfigureAwait(true);
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Delete's the file by given file path
        /// </summary>
        /// <param name="filePath"></param>
        private void DeleteFile(string filePath)
        {
            File.Delete(filePath);
        }
    }
}
