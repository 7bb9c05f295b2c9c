/*
 * Shows the saved printer setups for selection, followed by an add-printer entry and, for internal
 * accounts with no saved printers, a demo printer entry. BuildInitPrinterList loads the setups and
 * fills in each one's firmware from the config with the same MAC address. It also sets display
 * colours and appends the extra entries. SelectedPrinter routes a tap by PrinterSetupId: 0 or 99
 * opens the add-printer flow, 100 saves the demo setup and goes to the main page, and any other id
 * opens the edit page.
 */
using CalroLix.DataSources;
using CalroLix.Interfaces;
using CalroLix.Pages;
using CalroLix.Properties;
using SharedClasses.Model;
using SharedClasses.Utilities;
using SQLite;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SharedClasses.ViewModel
{
    public class LinkedPrinterViewModel : BaseViewModel
    {
        private ObservableCollection<PrinterSetup> buildLinkedPrinters;
        private int printerSetupID;

        public LinkedPrinterViewModel(INavService navService) : base(navService)
        {
            this.Title = AppResources.printer_settings_header;
            this.IsBackButtonVisible = true;
            this.SettingsSelectedColor = "#FFFFFF";
            this.TapCommand = new Command(this.SelectedPrinter);
        }

        public int PrinterSetupID { get => this.printerSetupID; set
            {
                this.printerSetupID = value;
                this.OnPropertyChanged(nameof(this.PrinterSetupID));
            } }

        public ICommand BackTo { get; set; }

        public ObservableCollection<PrinterSetup> BuildLinkedPrinters
        {
            get => this.buildLinkedPrinters;
            set
            {
                this.buildLinkedPrinters = value;
                this.OnPropertyChanged(nameof(this.BuildLinkedPrinters));
            }
        }

        public ICommand TapCommand { get; set; }

        /// <summary>
        /// The blue header shows only when an active setup exists, and the back button follows
        /// whether the navigation stack can go back.
        /// </summary>
        private void CheckIfNeedPrinterSettins()
        {
            this.IsBackButtonVisible = this.NavService.CanGoBack;
            this.Title = AppResources.printer_settings_header;
            IsVisibleBlueHeader = PrinterSetupDataSource.GetActivePrinterSetup() != null;
        }

        public override void Init()
        {
        }

        public async void SelectedPrinter(object PrinterSetupID)
        {
            if (!this.CanNavigate())
            {
                return;
            }
            // The command parameter holds the tapped PrinterSetup itself, despite its name.
            var currentPrinter = (PrinterSetup)PrinterSetupID;
            if (currentPrinter == null)
            {
                return;
            }
            // 99 is the add-printer entry built in BuildInitPrinterList.
            if (currentPrinter.PrinterSetupId == 0 || currentPrinter.PrinterSetupId == 99)
            {
                await this.NavService.NavigateTo<AddPrinterPage1ViewModel>().ConfigureAwait(false);
            }
            else if (currentPrinter.PrinterSetupId == 100)
            {
                // 100 is the demo entry; its object from the bound list is inserted into the local
                // database.
                using (var db = new SQLiteConnection(DBConnections.DbPath, false))
                {
                    var PrinterSetup = BuildLinkedPrinters.FirstOrDefault(s => s.PrinterSetupId == 100);
                    db.Insert(PrinterSetup);

                    if (PrinterSetup != null)
                    {
                        // When the printer list is the navigation root, the main page replaces it;
                        // otherwise the main page is pushed with the new setup's id.
                        if ((Application.Current.MainPage as NavigationPage).RootPage.GetType().Equals(typeof(LinkedPrinterPage)))
                        {
                            await this.NavService.SetMainPage<MainPageViewModel>().ConfigureAwait(false);
                        }
                        else
                        {
                            await this.NavService.NavigateTo<MainPageViewModel, int>(PrinterSetup.PrinterSetupId).ConfigureAwait(false);
                        }
                    }
                }
            }
            else
            {
                // NavArg is set before navigation, alongside the navigation argument.
                AppSettings.NavArg = currentPrinter;
                await this.NavService.NavigateTo<EditPrinterViewModel, PrinterSetup>(currentPrinter).ConfigureAwait(false);
            }
        }

        public async Task BuildInitPrinterList()
        {
            try
            {
                this.CheckIfNeedPrinterSettins();
                var pss = PrinterSetupDataSource.GetPrinterSetup();
                var pf = await PrinterSetupDataSource.GetAllPrinterConfigSetup();

                foreach (var ps in pss)
                {
                    ps.Color = "#FFFFFF";
                    ps.TextColor = "#007AC9";
                    ps.ImageSource = "CalroLix.Images.Icons.printsettings.svg";

                    // Firmware comes from the config with the same MAC address; no match gives
                    // null, and no configs at all gives an empty string.
                    var p = pf != null ? pf.FirstOrDefault(pf => pf.MacAddress == ps.MacAddress) : null;
                    ps.PrinterFirmware = pf != null ? p?.PrinterFirmware : string.Empty;
                }

                var addPrinterBackBtn = new PrinterSetup
                {
                    PrinterName = $"+{AppResources.add_printer_back_button.ToUpper()}",
                    Color = "#007AC9",
                    TextColor = "#FFFFFF",
                    PrinterSetupId = 99,
                };

                // Appended after every stored setup, so the add entry is always last at this
                // point.
                pss.Insert(pss.Count(), addPrinterBackBtn);

                // Queries the stored setups again, so the demo entry is added only when none are
                // saved and the account is internal.
                if (PrinterSetupDataSource.GetPrinterSetup().Count == 0 && AppSettings.Settings.IsInternalAccount)
                {
                    var demoPrinter = new PrinterSetup
                    {
                        FriendlyName = "+ " + AppResources.Demo_printer,
                        PrinterName = "Demo",
                        MacAddress = "00:00:00:00:00:00",
                        Color = "#007AC9",
                        TextColor = "#FFFFFF",
                        PrinterSetupId = 100,
                        PrinterId = 1, // Hardcoded printer model
                        MediaTypeId = MediaTypeDataSource.GetDefaultMediaTypeID,
                        LabelTypeId = 6,
                        LabelTemplateId = LabelTemplateDataSource.GetDefaultLabelTemplateId,
                        IsActive = 1
                    };
                    pss.Insert(pss.Count(), demoPrinter);
                    TrackEvent.dictEvent.Clear();
                    TrackEvent.dictEvent.Add("Add Printer", "Demo");
                    TrackEvent.TrackThisEvent(TrackEvent.dictEvent);
                }
                // Any setup with the demo entry's MAC address, including one already saved, is
                // given the demo label.
                pss.ForEach(p =>
                {
                    if (p.MacAddress == "00:00:00:00:00:00")
                    {
                        p.FriendlyName = "+ " + AppResources.Demo_printer;
                    }
                });
                this.BuildLinkedPrinters = new ObservableCollection<PrinterSetup>(pss);
            }
            catch (Exception ex)
            {
                // On failure the message goes to the console and BuildLinkedPrinters keeps its
                // previous value.
                Console.WriteLine(ex.Message);
            }
        }
    }
}
