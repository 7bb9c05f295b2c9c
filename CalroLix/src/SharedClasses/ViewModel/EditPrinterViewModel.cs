/*
 * Edits one PrinterSetup and sends it test prints. The printer, media type, label template,
 * friendly name and darkness come from lists that InitAsync loads. Choosing a media type
 * recomputes the allowed darkness range from the printer type, printer ID and media type, and the
 * range's midpoint is the "default" darkness. Save writes the edited values back onto the same
 * PrinterSetup object through PrinterSetupDataSource. For Brother printers, saving first reads the
 * media configuration when none is stored and then sends a reboot command over Bluetooth. Save and
 * delete both mark the print preview and batch detail pages for a data refresh.
 */
using Newtonsoft.Json;
using CalroLix.DataSources;
using CalroLix.Interfaces;
using CalroLix.LiteViews;
using CalroLix.Pages;
using CalroLix.Properties;
using SharedClasses.CustomControls;
using SharedClasses.Model;
using SharedClasses.Services;
using SharedClasses.Utilities;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using SharedClasses.DataSource;

namespace SharedClasses.ViewModel
{
    public class EditPrinterViewModel : BaseViewModel<PrinterSetup>
    {
        MediaTypes getSelectedMediaType;
        Printers getSelectedPrinter;

        private PrinterSetup selectedPrinterSetup { get; set; }
        public PrinterSetup SelectedPrinterSetup
        {
            get { return selectedPrinterSetup; }
            set { selectedPrinterSetup = value; }
        }
        public string PreviousText
        {
            get { return " Edit Printer"; }
        }

        /// <summary>
        /// The starting darkness before InitAsync replaces it.
        /// </summary>
        int _mediaDarkness = 8;

        /// <summary>
        /// The midpoint of the current range. It stays 0 until SetMediaDarknessRange has run.
        /// </summary>
        int darknessDefault;
        public EditPrinterViewModel(INavService navService) : base(navService)
        {
            IsBackButtonVisible = true;
            Title = AppResources.navtext_edit_printer;
            TestPrint = new Command(PrintTest);
            DeletePrinterCommand = new Command(DeletePrinter);
            SavePrinterCommand = new Command(SavePrinter);
        }

        SharedClasses.Model.LabelTemplate getSelectedTemplateType;

        public SharedClasses.Model.LabelTemplate GetSelectedTemplateType
        {
            get => getSelectedTemplateType;
            set => SetProperty(ref getSelectedTemplateType, value);
        }

        public int MediaDarkness
        {
            get => _mediaDarkness;
            set
            {
                SetProperty(ref _mediaDarkness, value);

                // MediaDarknessText is a plain property with no change notification, so the setter
                // raises it by hand. The text is only recomputed once a printer name is set.
                if (PrinterName != null)
                {
                    GetMediaDarknessText(value);
                }

                OnPropertyChanged(nameof(MediaDarknessText));
            }
        }

        string printerName;

        public string PrinterName { get => printerName; set => SetProperty(ref printerName, value); }

        string printer;

        public string Printer { get => printer; set => SetProperty(ref printer, value); }

        private ObservableCollection<Printers> _listPrinters;

        public ObservableCollection<Printers> ListPrinters
        {
            get => _listPrinters;
            set => SetProperty(ref _listPrinters, value);
        }

        public Printers GetSelectedPrinter
        {
            get => getSelectedPrinter;
            set
            {
                // A null selection, such as a picker being cleared, is ignored, so the previous
                // printer stays selected.
                if (value != null)
                {
                    SetProperty(ref getSelectedPrinter, value);
                }
            }
        }

        private ObservableCollection<MediaTypes> _listMediaTypes;

        public ObservableCollection<MediaTypes> ListMediaTypes
        {
            get => _listMediaTypes;
            set => SetProperty(ref _listMediaTypes, value);
        }
        public MediaTypes GetSelectedMediaType
        {
            get => getSelectedMediaType;
            set
            {
                if (value != null)
                {
                    SetProperty(ref getSelectedMediaType, value);
                    // The range is recomputed before the suggestion so that SetMediaTypeSuggested
                    // resets MediaDarkness to the midpoint of the new range, not the old one.
                    SetMediaDarknessRange();
                    SetMediaTypeSuggested();
                    OnPropertyChanged(nameof(MediaDarkness));
                    OnPropertyChanged(nameof(MediaDarknessText));
                }
            }
        }


        public List<LabelTemplate> ListLabelTemplates { get; set; }

        private int _minDarkness;

        public int MinDarkness
        {
            get => _minDarkness;
            set
            {
                _minDarkness = value;
                OnPropertyChanged(nameof(MinDarkness));
            }
        }

        private int _maxDarkness = 15;

        public int MaxDarkness
        {
            get => _maxDarkness;
            set
            {
                _maxDarkness = value;
                OnPropertyChanged(nameof(MaxDarkness));
            }
        }
        private bool _isBusy;

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public ICommand SaveCommand
        {
            get => new Command(async (object b) => await SaveCommandAction(b).ConfigureAwait(false));
        }

        public string MediaDarknessText { get; set; }

        public ICommand TestPrint { get; set; }

        public ICommand DeletePrinterCommand { get; set; }

        public ICommand SavePrinterCommand { get; set; }

        public override async Task InitAsync<T>(T arg)
        {
            // The blue header shows only when an active printer setup already exists.
            IsVisibleBlueHeader = PrinterSetupDataSource.GetActivePrinterSetup() != null;

            if (arg is PrinterSetup ps)
            {
                // The lists must be filled before the lookups below search them.
                LoadData();

                SelectedPrinterSetup = ps;
                PrinterName = SelectedPrinterSetup?.FriendlyName;

                GetSelectedPrinter = ListPrinters.FirstOrDefault(p => p.PrinterId == SelectedPrinterSetup.PrinterId);

                Printer = GetSelectedPrinter?.PrinterDesc;

                GetSelectedMediaType = ListMediaTypes.FirstOrDefault(mt => mt.MediaTypeId == SelectedPrinterSetup.MediaTypeId);
                // Called explicitly because GetSelectedMediaType ignores null. When no media type
                // matches, the setter does not run, and without this call darknessDefault would
                // keep its old value.
                SetMediaDarknessRange();

                // This assignment comes after the media type is set, because that setter resets
                // MediaDarkness to the default. An existing printer gets its stored darkness back
                // here. A new printer, or a stored value of null, gets the midpoint.
                MediaDarkness = SelectedPrinterSetup.IsAddingNewPrinter ? darknessDefault : SelectedPrinterSetup?.MediaDarkness ?? darknessDefault;

                GetMediaDarknessText(MediaDarkness);
                // Falls back to the first template when the stored template ID matches none.
                GetSelectedTemplateType = ListLabelTemplates.FirstOrDefault(lt => lt.LabelTemplateId == SelectedPrinterSetup.LabelTemplateId) ?? ListLabelTemplates.FirstOrDefault();
            }
        }

        private void LoadData()
        {
            ListPrinters = new ObservableCollection<Printers>(PrinterDataSource.GetPrinters());
            ListMediaTypes = new ObservableCollection<MediaTypes>(MediaTypeDataSource.GetMediaType());
            ListLabelTemplates = LabelTemplateDataSource.GetAllLabelTemplateStatic();
        }


        /// <summary>
        /// Compares against the midpoint. For example, with a range of 0 to 16 the midpoint is 8,
        /// so 7 gives "Lighter", 9 gives "Darker" and 8 gives "Default".
        /// </summary>
        private void GetMediaDarknessText(double pValue) =>
            MediaDarknessText = (pValue < darknessDefault) ? "Lighter" : (pValue > darknessDefault) ? "Darker" : "Default";

        private void SetMediaDarknessRange()
        {
            switch (SelectedPrinterSetup.PrinterType)
            {
                case PrinterType.Zebra:
                    MinDarkness = 0;
                    MaxDarkness = 16;
                    break;
                case PrinterType.Bixolon:
                    MinDarkness = 2;
                    MaxDarkness = 16;
                    break;
                case PrinterType.Brother:
                    // For Brother printer IDs 4 and 5, media types not listed in these inner
                    // switches, or no media type found, leave Min and Max at their previous values.
                    if (selectedPrinterSetup.PrinterId == (int)PrinterSizeId.Brother2Inch)
                    {
                        switch ((Utilities.MediaType?)GetSelectedMediaType?.MediaTypeId)
                        {
                            case Utilities.MediaType.DuraLabel:
                                MinDarkness = 10;
                                MaxDarkness = 12;
                                break;
                            case Utilities.MediaType.Dissolvable:
                                MinDarkness = 10;
                                MaxDarkness = 20;
                                break;
                            case Utilities.MediaType.ColdTempSupeRemovable:
                                MinDarkness = 10;
                                MaxDarkness = 20;
                                break;
                        }
                    }
                    else if (selectedPrinterSetup.PrinterId == (int)PrinterSizeId.Brother4Inch)
                    {
                        switch ((Utilities.MediaType?)GetSelectedMediaType?.MediaTypeId)
                        {
                            case Utilities.MediaType.DuraLabel:
                            case Utilities.MediaType.ColdTempSupeRemovable:
                            case Utilities.MediaType.Dissolvable:
                                MinDarkness = 1;
                                MaxDarkness = 11;
                                break;
                        }
                    }
                    else
                    {
                        MinDarkness = 0;
                        MaxDarkness = 16;
                    }

                    break;
                default:
                    MinDarkness = 0;
                    MaxDarkness = 16;
                    break;
            }

            // Integer midpoint of the range. Zebra 0 to 16 gives 8, Bixolon 2 to 16 gives 9,
            // Brother 2-inch DuraLabel 10 to 12 gives 11, Brother 2-inch Dissolvable 10 to 20
            // gives 15, and Brother 4-inch 1 to 11 gives 6.
            darknessDefault = ((MaxDarkness + MinDarkness) / 2);
        }

        private void SetMediaTypeSuggested()
        {
            if (SelectedPrinterSetup.PrinterType == PrinterType.Brother)
            {
                // The cast has no null check, so GetSelectedMediaType must be set. The property
                // setter only calls this after a non-null assignment. Media types not listed in
                // the switch leave MediaDarkness unchanged.
                switch ((Utilities.MediaType)GetSelectedMediaType.MediaTypeId)
                {
                    case Utilities.MediaType.DuraLabel:
                        MediaDarkness = darknessDefault;
                        break;
                    case Utilities.MediaType.Dissolvable:
                    case Utilities.MediaType.ColdTempSupeRemovable:
                        MediaDarkness = darknessDefault;
                        break;
                }
            }
            else
            {
                switch ((Utilities.MediaType)GetSelectedMediaType.MediaTypeId)
                {
                    case Utilities.MediaType.Dissolvable:
                        MediaDarkness = darknessDefault;
                        break;
                    case Utilities.MediaType.DuraLabel:
                    case Utilities.MediaType.ColdTempSupeRemovable:
                        MediaDarkness = darknessDefault;
                        break;
                }
            }
        }

        private async Task SaveCommandAction(object obj)
        {
            try
            {
                // Returns without saving when CanNavigate reports false.
                if (!CanNavigate())
                {
                    return;
                }

                IsBusy = true;

                // Errors from the Brother configuration check or the reboot are swallowed here, so
                // the setup is still saved and the page still navigates.
                if (SelectedPrinterSetup.PrinterType == PrinterType.Brother)
                {
                    try
                    {
                        // The configuration check is awaited, so that it is complete before the
                        // reboot command is sent.
                        await CheckPrinterConfigStatus();

                        var _objBluetooth = DependencyService.Get<IBluetoothCall>();
                        var currentPrinter = SelectedPrinterSetup;
                        // The reboot command bytes are read from a resource file chosen through
                        // the printer setup.
                        byte[] bytes = await Extensions.GetByteArrayFromResourceFile(SelectedPrinterSetup, "RebootCommand.bin");

                        await _objBluetooth.RebootPrinter(currentPrinter, bytes);
                    }
                    catch (Exception)
                    {

                    }
                }

                // Runs after the reboot is sent. If it throws, the outer catch returns before the
                // navigation and page refresh below.
                UpdatePrinterSetup();

                await NavService.NavigateTo<LinkedPrinterViewModel>();

                // Runs after navigation, so the pages that show printer settings reload when they
                // are next shown.
                await AddPagesToRefreshData();
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void SavePrinter(object obj)
        {
            UpdatePrinterSetup();
        }

        private void UpdatePrinterSetup()
        {
            try
            {
                // Because && binds tighter than ||, any one clause is enough to write. These
                // clauses are: a new non-blank name; a different printer ID; a different media
                // type; any selected template; or a changed darkness. The writes below dereference
                // the selected printer, media type and template without null checks.
                if (!string.IsNullOrWhiteSpace(printerName) &&
                    SelectedPrinterSetup.FriendlyName != printerName || SelectedPrinterSetup != null && GetSelectedPrinter != null && SelectedPrinterSetup.PrinterId != GetSelectedPrinter.PrinterId ||
                    GetSelectedMediaType != null && SelectedPrinterSetup?.MediaTypeId != GetSelectedMediaType.MediaTypeId ||
                    GetSelectedTemplateType != null || SelectedPrinterSetup?.MediaDarkness != MediaDarkness)
                {
                    // ps is the same object as SelectedPrinterSetup, so the edits are visible to
                    // every holder of that setup even before the data source call.
                    var ps = SelectedPrinterSetup;

                    ps.PrinterId = GetSelectedPrinter.PrinterId;
                    ps.MediaTypeId = GetSelectedMediaType.MediaTypeId;
                    ps.FriendlyName = PrinterName;
                    ps.MediaDarkness = MediaDarkness;
                    ps.LabelTypeId = GetSelectedTemplateType.LabelTypeId;
                    ps.LabelTemplateId = GetSelectedTemplateType.LabelTemplateId;

                    PrinterSetupDataSource.UpdatePrinter(ps);

                    // For internal accounts, saving a printer other than "Demo" starts removal of
                    // the demo printer in the background. That removal is not awaited, and its
                    // errors are not observed here.
                    if (AppSettings.Settings.IsInternalAccount && ps.PrinterName != "Demo")
                    {
                        Task.Run(async () => await PrinterSetupDataSource.DeleteDemoPrinterAsync());
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                // The save command then stays on the page with the edits, rather than leaving it.
                throw;
            }
        }

        private async void DeletePrinter()
        {
            try
            {
                if (!CanNavigate())
                {
                    return;
                }

                // Opens the confirmation popup modally with this view model as its context. Pages
                // are marked for refresh only after this call returns.
                await NavService.ModelPushAsync<ModelPopUpPage, EditPrinterViewModel>(this, false).ConfigureAwait(false);

                await AddPagesToRefreshData();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        private async Task AddPagesToRefreshData()
        {
            // Each page type is added at most once, so repeated saves or deletes do not duplicate
            // entries in the shared refresh list.
            if (!AppSettings.PagesForDataRefresh.Any(lt => lt.Equals(typeof(PrintPreviewPage))))
            {
                AppSettings.PagesForDataRefresh.Add(typeof(PrintPreviewPage));
            }

            if (!AppSettings.PagesForDataRefresh.Any(lt => lt.Equals(typeof(LiteBatchDetailView))))
            {
                AppSettings.PagesForDataRefresh.Add(typeof(LiteBatchDetailView));
            }

            if (!AppSettings.PagesForDataRefresh.Any(lt => lt.Equals(typeof(BatchDetailPage))))
            {
                AppSettings.PagesForDataRefresh.Add(typeof(BatchDetailPage));
            }
        }

        private void PrintTest()
        {
            // The edits are saved first, so the test label uses the values currently on screen.
            UpdatePrinterSetup();

            // Print is started without being awaited. Only IOException is handled inside it, as an
            // alert. Other exceptions stay on the discarded task.
            _ = Task.FromResult(Print().ConfigureAwait(false));
        }

        private async Task Print()
        {
            try
            {
                PrinterXREFDataSource.GetPrinterXREF(SelectedPrinterSetup);

                // Converts the embedded bitmap into ZPL graphic data. Pixels are treated as black
                // from 50% blackness, and the hex output is left uncompressed.
                var converter = new ZPLConverter
                {
                    CompressHex = false,
                    BlacknessLimitPercentage = 50,
                };

                var zebraConverterByte = int.Parse(MediaDarkness.ToString());

                SKBitmap ecobmp;

                using (Stream stream = GetType().GetTypeInfo().Assembly
                           .GetManifestResourceStream("CalroLix.Images.bratero_bw.bmp"))
                {
                    ecobmp = SKBitmap.Decode(stream);
                }

                var ecosource = converter.ConvertfromImg(ecobmp);

                const int width = 190;
                const int height = 190;

                const string compTestLabel = "Tést ę Prïnt õ";

                // ZPL ~SD sets print darkness. Only the non-Brother label uses this value; both
                // Brother layouts send a fixed ~SD15 instead.
                var darkness = $"~SD{zebraConverterByte}";

                var specialChars = new SpecialCharacters();
                var dispFinalImgStr = ecosource;

                // The image data from the converter goes ahead of the label format. The 4-inch
                // layout scales the 190 × 190 box by 1.5 to 285 × 285 and uses larger fonts and
                // barcode modules.
                if (selectedPrinterSetup.PrinterId == (int)PrinterSizeId.Brother4Inch)
                {
                    dispFinalImgStr = dispFinalImgStr + $"~SD15 ^XA " +
                                      $"^LL300" +
                                      $"^LH172,0" +
                                      $"^GB{Math.Round(width * 1.5)},{Math.Round(height * 1.5)},3,B,2^FS" +
                                      $"^FO15,15^FB{(Math.Round(width * 1.5))},15,,^CI28^CF0,45^FH^FD{compTestLabel}^FS" +
                                      $"^FO15,60^BY3^B8N,45,Y,N^FD1234567^FS" +
                                      $"^FO165,175,0^BQN,2,3^FDQA,http://labels.example/flex/^FS" +
                                      $"^FO37,135^XGR:DOW.GRF,1,1^FS" +
                                      $"^PQ1^XZ ";
                }
                else if (selectedPrinterSetup.PrinterId == (int)PrinterSizeId.Brother2Inch)
                {
                    dispFinalImgStr = dispFinalImgStr + $"~SD15 ^XA " +
                                      $"^LL200" +
                                      $"^LH115,0" +
                                      $"^GB{width},{height},2,B,2^FS" +
                                      $"^FO10,10^FB{width},10,,^CI28^CF0,30^FH^FD{compTestLabel}^FS" +
                                      $"^FO10,40^BY2^B8N,30,Y,N^FD1234567^FS" +
                                      $"^FO110,25,0^BQN,2,2^FDQA,http://labels.example/flex/^FS" +
                                      $"^FO25,90^XGR:DOW.GRF,1,1^FS" +
                                      $"^PQ1^XZ ";
                }
                else
                {
                    dispFinalImgStr = dispFinalImgStr + darkness + $"^XA " +
                                      $"^LL200 " +
                                      $"^MD0^LH115,10" +
                                      $"^GB{width},{height},2,B,2^FS" +
                                      $"^FO10,10^FB{width},10,,^CI28^CF0,30^FH^FD{compTestLabel}^FS" +
                                      $"^FO10,40^BY2^B8N,30,Y,N^FD1234567^FS" +
                                      $"^FO110,117,0^BQN,2,2^FDQA,http://labels.example/flex/^FS" +
                                      $"^FO25,90^XGR:DOW.GRF,1,1^FS" +
                                      $"^PQ1^XZ ";
                }

                // The whole string goes to the printer in one Bluetooth call as a single,
                // non-batch print.
                await DependencyService.Get<IBluetoothCall>()
                   .Print(dispFinalImgStr, SelectedPrinterSetup, isBatch: false).ConfigureAwait(false);

            }
            catch (IOException e)
            {
                await Application.Current.MainPage.DisplayAlert("Alert", string.Format(System.Globalization.CultureInfo.CurrentCulture, $"Unable to Print - {e.Message}"), "OK").ConfigureAwait(false);
            }
        }

        internal async Task CheckPrinterConfigStatus()
        {
            try
            {
                // The stored configuration is looked up by the printer's Bluetooth MAC address. A
                // record that already has a ConfigVersion means the media settings were read
                // before, so nothing is sent.
                var existing = await PrinterSetupDataSource.GetPrinterConfigSetupByMac(selectedPrinterSetup.MacAddress);

                // do not update
                if (existing!= null && !string.IsNullOrWhiteSpace(existing.ConfigVersion))
                {
                    return;
                }

                var _objBluetooth = DependencyService.Get<IBluetoothCall>();
                var currentPrinter = SelectedPrinterSetup;
                // The 2-inch Brother printer gets one media-settings query file; every other
                // printer ID gets the other.
                byte[] bytes = await Extensions.GetByteArrayFromResourceFile(SelectedPrinterSetup, selectedPrinterSetup.PrinterId == (int)PrinterSizeId.Brother2Inch ? "GetMediaSettingsCommand.bin": "TD4D_GetMediaSettingsCommand.bin");

                // The printer's reply is handed to CheckSumPrinterMediaSettings through the
                // callback. Any failure in this method is swallowed, so a save still goes on to
                // the reboot step.
                await _objBluetooth.GetPrinterConfigMediaStatus(currentPrinter, bytes, async (obj, ps, bt) => { await PrinterConfigurationServices.Instance.CheckSumPrinterMediaSettings(obj, ps, bt); }, true);
            }
            catch (Exception )
            {
            }
        }
    }
}
