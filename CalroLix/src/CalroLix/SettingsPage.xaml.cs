/*
 * Settings page whose button gathers CSV log files from the app's documents folder and opens an
 * email draft with them attached. Two private helpers add more attachments to a given message: one
 * writes a location and printer snapshot as JSON, the other attaches ZPL text files.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CalroLix.Pages;
using SharedClasses.Model;

using Newtonsoft.Json;
using CalroLix.DataSources;
using SharedClasses;

using CalroLix.Properties;

namespace CalroLix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : BasePageWhiteTheme
    {
        public SettingsPage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Builds the message, picks the folder, attaches each of the five CSV logs that exists,
        /// then opens the platform mail composer. Any exception is only written to the console, so
        /// the user gets no message.
        /// </summary>
        async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                EmailMessage message = new EmailMessage
                {
                    Subject = "Flex Logs",
                    Body = "Flex logs for screen navigation and label image creation. \n csv file attached."
                };
                var path = "";
                // On iOS, MyDocuments points at the Documents folder, so the logs are read from
                // the sibling Library folder, reached through "..".
                if (Device.RuntimePlatform == Device.iOS)
                {
                    path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                    path = System.IO.Path.Combine(path, "..", "Library");
                }
                else
                {
                    path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                }

                // A missing file is skipped, so the draft still opens with whichever logs exist,
                // or with none. File names are appended with "/" rather than Path.Combine.
                if (File.Exists(path + "/PrinPreviewFlexLog.csv"))
                {
                    message.Attachments.Add(new EmailAttachment(path + "/PrinPreviewFlexLog.csv"));
                }
                if (File.Exists(path + "/LabelView.csv"))
                {
                    message.Attachments.Add(new EmailAttachment(path + "/LabelView.csv"));
                }
                if (File.Exists(path + "/BatchView.csv"))
                {
                    message.Attachments.Add(new EmailAttachment(path + "/BatchView.csv"));
                }

                if (File.Exists(path + "/BatchDetailsView.csv"))
                {
                    message.Attachments.Add(new EmailAttachment(path + "/BatchDetailsView.csv"));
                }
                if (File.Exists(path + "/reprintMainView.csv"))
                {
                    message.Attachments.Add(new EmailAttachment(path + "/reprintMainView.csv"));
                }

                await Email.ComposeAsync(message);
            }
            catch (Exception ex)
            {

                System.Console.WriteLine(ex.Message);
            }
        }


        /// <summary>
        /// Loads the location, sets its printer setup and the current local time as text, writes
        /// indented JSON to locationInfo.json in path (replacing any earlier file), then attaches
        /// that file.
        /// </summary>
        private async Task SaveLocationInfo(string path, EmailMessage message)
        {
            var jsonFile = Path.Combine(path, "locationInfo.json");
            var location = LocationDataSource.GetLocation();
            location.Printers = await PrinterSetupDataSource.GetPrinterSetupAsync();
            location.TimeStamp = DateTime.Now.ToString();
            var json = JsonConvert.SerializeObject(location, Formatting.Indented);
            await File.WriteAllTextAsync(jsonFile, json).ConfigureAwait(false);
            message.Attachments.Add(new EmailAttachment(jsonFile));
        }

        /// <summary>
        /// Attaches zpl.txt and zpl_batch.txt only when each exists and is longer than zero bytes.
        /// The work runs synchronously and an already completed task is returned.
        /// </summary>
        private Task AddZPL(string path, EmailMessage message)
        {
            var zplPath = Path.Combine(path, "zpl.txt");
            var zplBatch = Path.Combine(path, "zpl_batch.txt");
            if (File.Exists(zplPath))
            {
                if (new FileInfo(zplPath).Length > 0)
                    message.Attachments.Add(new EmailAttachment(zplPath));
            }

            if (File.Exists(zplBatch))
            {
                if (new FileInfo(zplBatch).Length > 0)
                    message.Attachments.Add(new EmailAttachment(zplBatch));
            }
            return Task.CompletedTask;
        }
    }
}
