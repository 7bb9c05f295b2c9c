/*
 * Supplies the help page's content: four localized section headers and four lists of
 * SettingsDisplay entries whose names come from AppResources. It also offers a command that opens
 * the vendor support page in a browser. The class is internal. It keeps no state beyond the color
 * set in its constructor; each list and the command are rebuilt on every property read, so each
 * read returns a new object.
 */
using CalroLix.Properties;

using SharedClasses.Model;

using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace SharedClasses.ViewModel
{
    class HelpPageViewModel : BaseViewModel
    {
        public HelpPageViewModel()
        {
            HelpSelectedColor = "#007AC9";
        }

        public string GettingAccessHeader => AppResources.gainingaccess_header;
        public string SettingsHeader => AppResources.settings_header;
        public string PrintingLabelsHeader => AppResources.printinglabels_header;
        public string MiscellaneousHeader => AppResources.misc_header;

        /// <summary>
        /// Each read builds a fresh list from the current AppResources strings, so a culture change
        /// shows on the next read.
        /// </summary>
        public List<SettingsDisplay> GettingAccess => new List<SettingsDisplay>
        {
            new SettingsDisplay { Name = AppResources.gainingaccess_1, },
            new SettingsDisplay { Name = AppResources.gainingaccess_2, },
            new SettingsDisplay { Name = AppResources.gainingaccess_3, },
            new SettingsDisplay { Name = AppResources.gainingaccess_4, Link = "" },
        };

        public List<SettingsDisplay> Settings => new List<SettingsDisplay>
        {
            new SettingsDisplay { Name = AppResources.settings_1, },
            new SettingsDisplay { Name = AppResources.settings_2, },
            new SettingsDisplay { Name = AppResources.settings_3, },
            new SettingsDisplay { Name = AppResources.settings_4, },
            new SettingsDisplay { Name = AppResources.settings_5, },
            new SettingsDisplay { Name = AppResources.settings_6, },

        };

        public List<SettingsDisplay> PrintingLabels => new List<SettingsDisplay>
        {
            new SettingsDisplay { Name = AppResources.printinglabels_1, },
            new SettingsDisplay { Name = AppResources.printinglabels_2, },
            new SettingsDisplay { Name = AppResources.printinglabels_3, },
            new SettingsDisplay { Name = AppResources.printinglabels_4, },
        };

        public List<SettingsDisplay> Miscellaneous => new List<SettingsDisplay>
        {
            new SettingsDisplay { Name = AppResources.misc_1, },
            new SettingsDisplay { Name = AppResources.misc_2, },
        };

        /// <summary>
        /// Each read creates a new Command; ConfigureAwait(false) lets the continuation run off the
        /// UI thread.
        /// </summary>
        public ICommand HelpButtonCommand =>
                new Command(async () => await OpenBrowser().ConfigureAwait(false));

        public async Task OpenBrowser()
        {
            // SystemPreferred lets the platform choose how to show the page, in-app or in the
            // external browser.
            await Browser.OpenAsync("https://vendor-support.example/flexsupport", BrowserLaunchMode.SystemPreferred).ConfigureAwait(false);
        }
    }
}
