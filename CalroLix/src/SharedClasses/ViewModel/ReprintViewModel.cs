/*
 * Shows a preview of one previously printed label and reprints it with a chosen copy count on a
 * chosen printer. Init or InitAsync loads the printer setups and the label history row. It then
 * preselects the setup that row used, falling back to the first setup or a placeholder with id 0,
 * and builds a renderer from the stored image. The copy count is kept as text in LabelStrCount and
 * parsed on each read of LabelCount. ExecutePrint rewrites the copy count in the stored label
 * data, prints unless the setup is a demo one, logs a new history row and navigates back.
 */
using CalroLix.DataSources;
using CalroLix.Interfaces;
using CalroLix.Properties;
using CalroLix.Renderers;
using SharedClasses.CustomControls;
using SharedClasses.DataSources;
using SharedClasses.Model;
using SharedClasses.Utilities;
using SkiaSharp;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SharedClasses.ViewModel
{
    /// <summary>
    /// Reprint View model class.
    /// </summary>
    public class ReprintViewModel : BaseViewModel<object>
    {
        private string layoutBGColor = "#0081C6";

        /// <summary>
        /// Gets the print button image.
        /// </summary>
        /// <value>
        /// The print button image.
        /// </value>
        public string PrintButtonImage { get; } = "printIcon.png";

        /// <summary>
        /// Every read of LabelCount writes this field, and LogLabelHistory reads the field
        /// directly, so it holds the most recently parsed count.
        /// </summary>
        private int labelCount;
        /// <summary>
        /// Starts at "1", so LabelCount reads 1 before Init runs.
        /// </summary>
        private string _labelStrCount = "1";
        /// <summary>
        /// The history row being reprinted; GetBitmapImage and ExecutePrint load it by RowId when
        /// it is still null.
        /// </summary>
        private LabelHistory _labelHistory;
        private ObservableCollection<PrinterSetup> printerSetups;
        private IRenderer renderer;
        private PrinterSetup selectedPrinterSetup;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReprintViewModel"/> class.
        /// </summary>
        public ReprintViewModel(INavService navService) : base(navService)
        {
            Title = AppResources.reprint_preview_text;
            IsBackButtonVisible = true;
            // The count is read as an integer, stepped by one and stored back as text through the
            // setter, so NumberValidator filters it; from "3" the plus command stores "4" before
            // validation.
            MinusCommand = new Command(() => LabelStrCount = (LabelCount - 1).ToString());
            PlusCommand = new Command(() => LabelStrCount = (LabelCount + 1).ToString());
            // The returned task is discarded, so the command returns while printing continues and
            // ExecutePrint handles its own errors.
            PrintLabel = new Command(() => ExecutePrint().ConfigureAwait(false));
        }

        /// <summary>
        /// Gets or sets the layout BG color.
        /// </summary>
        /// <value>
        /// The layout BG color.
        /// </value>
        public string LayoutBGColor
        {
            get { return layoutBGColor; }
            set
            {
                layoutBGColor = value;
                OnPropertyChanged(nameof(LayoutBGColor));
            }
        }

        /// <summary>
        /// Gets the label count.
        /// </summary>
        /// <value>
        /// The label count.
        /// </value>
        public int LabelCount
        {
            get
            {
                // TryParse leaves 0 in labelCount when the text is not a whole number, so "abc" or
                // "" gives 0.
                int.TryParse(LabelStrCount, out labelCount);
                return labelCount;
            }
        }

        /// <summary>
        /// Gets or sets label string count.
        /// </summary>
        /// <value>
        /// The label count.
        /// </value>
        public string LabelStrCount
        {
            get
            {
                return _labelStrCount;
            }

            set
            {
                // Null is ignored and the previous text kept; other text passes through
                // NumberValidator before being stored and announced.
                if (value != null)
                {
                    _labelStrCount = value.NumberValidator();
                    OnPropertyChanged(nameof(LabelStrCount));
                }
            }
        }

        private int RowId { get; set; }

        /// <summary>
        /// Gets or sets the selected printer setups.
        /// </summary>
        /// <value>
        /// The selected printer setups.
        /// </value>
        public PrinterSetup SelectedPrinterSetup
        {
            get
            {
                return selectedPrinterSetup;
            }

            set
            {
                // When nothing is selected yet, currentPrint takes the new value's id, so the
                // first assignment compares equal and is not written to the data source.
                var currentPrint = selectedPrinterSetup?.PrinterSetupId ?? value?.PrinterSetupId;
                var newPrint = value?.PrinterSetupId;
                if (currentPrint != newPrint && value != null)
                {
                    // Only a change to a different setup marks it active and persists it; the
                    // update task is not awaited.
                    value.IsActive = 1;
                    PrinterSetupDataSource.UpdateSelectedPrinterAsync(value);
                }

                // A null value leaves the current selection and raises no notification.
                if (value != null)
                {
                    selectedPrinterSetup = value;
                    OnPropertyChanged(nameof(SelectedPrinterSetup));
                }
            }
        }

        /// <summary>
        /// Gets or sets the printer setups.
        /// </summary>
        /// <value>
        /// The printer setups.
        /// </value>
        public ObservableCollection<PrinterSetup> PrinterSetups
        {
            get
            {
                return printerSetups;
            }

            set
            {
                printerSetups = value;
                OnPropertyChanged("PrinterSetups");
            }
        }

        /// <summary>
        /// Gets or sets the renderer.
        /// </summary>
        /// <value>
        /// The renderer.
        /// </value>
        public IRenderer Renderer
        {
            get
            {
                return renderer;
            }

            set
            {
                renderer = value;
                OnPropertyChanged("Renderer");
            }
        }

        /// <summary>
        /// Gets or sets the close print preview.
        /// </summary>
        /// <value>
        /// The close print preview.
        /// </value>
        public ICommand ClosePrintPreview { get; set; }

        /// <summary>
        /// Gets or sets the minus command.
        /// </summary>
        /// <value>
        /// The minus command.
        /// </value>
        public ICommand MinusCommand { get; set; }

        /// <summary>
        /// Gets or sets the plus command.
        /// </summary>
        /// <value>
        /// The plus command.
        /// </value>
        public ICommand PlusCommand { get; set; }

        /// <summary>
        /// Gets or sets the print label.
        /// </summary>
        /// <value>
        /// The print label.
        /// </value>
        public ICommand PrintLabel { get; set; }

        /// <summary>
        /// Initializes the specified object.
        /// </summary>
        /// <param name="obj">The object.</param>
        public override void Init(object obj)
        {
            // Resets the copy count to one for each label opened.
            LabelStrCount = "1";

            // Get Printer Setups
            PrinterSetups = new ObservableCollection<PrinterSetup>(PrinterSetupDataSource.GetPrinterSetup());

            // Get Reprint Label details
            _labelHistory = LabelHistoryDataSource.GetLabelHistory((int)obj);

            // Prefers the setup the label was printed with, then the first setup; the placeholder
            // with id 0 is used only when the list is empty.
            SelectedPrinterSetup = PrinterSetups?.FirstOrDefault(p => p.PrinterSetupId == _labelHistory.PrinterSetupId) ?? PrinterSetups?.FirstOrDefault() ?? new PrinterSetup
            {
                FriendlyName = "No Printer.",
                PrinterSetupId = 0
            };

            // Get Label Image
            Renderer = new PPRenderer(GetBitmapImage(), false);
        }

        /// <summary>
        /// Initializes the asynchronous.
        /// </summary>
        /// <typeparam name="T">The type of the argument.</typeparam>
        /// <param name="arg">The argument.</param>
        /// <returns>
        /// Returns a Task.
        /// </returns>
        public override async Task InitAsync<T>(T arg)
        {
            // The argument must be a boxed int row id; casting through object lets the generic T
            // be unboxed, and any other type throws InvalidCastException.
            RowId = (int)(object)arg;
            var _printers = await PrinterSetupDataSource.GetPrinterSetupAsync();
            PrinterSetups = new ObservableCollection<PrinterSetup>(_printers);

            // Get Reprint Label details
            _labelHistory = await LabelHistoryDataSource.GetLabelHistoryAsync(RowId);

            SelectedPrinterSetup = PrinterSetups?.FirstOrDefault(p => p.PrinterSetupId == _labelHistory.PrinterSetupId) ?? PrinterSetups?.FirstOrDefault() ?? new PrinterSetup { FriendlyName = "No Printer.", PrinterSetupId = 0 };

            // Get Label Image
            Renderer = new PPRenderer(GetBitmapImage(), false);
        }

        /// <summary>
        /// Decodes the stored base64 image and halves both sides when it is wider than 400 pixels,
        /// so 812x406 becomes 406x203; any exception is tracked and null is returned.
        /// </summary>
        private SKBitmap GetBitmapImage()
        {
            try
            {
                if (_labelHistory == null)
                {
                    _labelHistory = LabelHistoryDataSource.GetLabelHistory(RowId);
                }

                var bitmapImage = EncodeDecodeLogic.DecodeBase64(_labelHistory?.LabelImage);
                if (bitmapImage.Width > 400)
                {
                    // Resize returns a new bitmap, and integer division drops an odd pixel, so a
                    // width of 801 becomes 400.
                    bitmapImage = bitmapImage.Resize(new SKImageInfo(bitmapImage.Width / 2, bitmapImage.Height / 2), SKFilterQuality.High);
                }

                if (bitmapImage != null)
                {
                    return bitmapImage;
                }
            }
            catch (Exception e)
            {
                TrackEvent.TrackThisError(e, "GetBitmapImage");
            }

            return null;
        }

        private async Task ExecutePrint()
        {
            try
            {
                if (_labelHistory == null)
                {
                    _labelHistory = LabelHistoryDataSource.GetLabelHistory(RowId);
                }

                // Reading LabelCount here also refreshes the labelCount field that LogLabelHistory
                // stores as Qty.
                string generatedZplData = updateLabelDataCount(_labelHistory.LabelData, LabelCount);
                // A setup whose friendly name contains DEMO in any case only shows a message and
                // sends nothing; the history is still logged below.
                if (SelectedPrinterSetup.FriendlyName.Contains("DEMO", StringComparison.OrdinalIgnoreCase))
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.printAlert, AppResources.demo_print_msg, "Ok").ConfigureAwait(false);
                }
                else
                {
                    // Tracking is recorded only after Print completes without throwing; a throw
                    // skips both tracking and the history log.
                    await DependencyService.Get<IBluetoothCall>().Print(generatedZplData, SelectedPrinterSetup, false).ConfigureAwait(false);

                    // Cleared first, so only this event's two entries are sent.
                    TrackEvent.dictEvent.Clear();
                    TrackEvent.dictEvent.Add("Reprint Item", _labelHistory.PrimaryDescription);
                    TrackEvent.dictEvent.Add("Label Count", LabelCount.ToString(CultureInfo.CurrentCulture));
                    TrackEvent.TrackThisEvent(TrackEvent.dictEvent);
                }

                // Runs for both demo and real prints and stores the rewritten label data.
                await LogLabelHistory(generatedZplData).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // The command does not await this task, so a failure is shown here.
                TrackEvent.TrackThisError(ex, "ExecutePrint");
                // The alert is marshalled to the main thread, since ConfigureAwait(false) above
                // may leave the method running on a worker thread.
                await Device.InvokeOnMainThreadAsync(async () => await Application.Current.MainPage.DisplayAlert(AppResources.printAlert, "Unable to Print - " + ex.Message, "Ok"));
            }
            finally
            {
                // The page is left whether printing succeeds or fails.
                await NavService.GoBack();
            }
        }

        /// <summary>
        /// Replaces every PQ followed by digits, in any case, with PQ and the count, so "^PQ1,0,1"
        /// with a count of 3 becomes "^PQ3,0,1"; label data without such a command is returned
        /// unchanged.
        /// </summary>
        private string updateLabelDataCount(string labelData, int copyCount)
        {
            string pattern = @"(PQ\d+)";
            string replacement = "PQ" + copyCount.ToString();
            return Regex.Replace(labelData, pattern, replacement, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Builds a new history row from the selected setup, the current location and user session,
        /// and the original row's item and image fields, marked REPRINT; the work runs
        /// synchronously and a completed task is returned.
        /// </summary>
        private Task LogLabelHistory(string ZPLData)
        {
            // Get Location
            AccountLocation location = LocationDataSource.GetLocation();
            try
            {
                // Insert History
                LabelHistoryDataSource.InsertLabelHistory(new LabelHistory()
                {
                    PrinterSetupId = SelectedPrinterSetup.PrinterSetupId,
                    PrinterId = SelectedPrinterSetup.PrinterId,
                    MediaTypeId = SelectedPrinterSetup.MediaTypeId,
                    LabelTypeId = SelectedPrinterSetup.LabelTypeId,
                    LabelTemplateId = SelectedPrinterSetup.LabelTemplateId,
                    CategoryId = _labelHistory.CategoryId,
                    FoodItemId = _labelHistory.FoodItemId,
                    FoodItemListId = _labelHistory.FoodItemListId,
                    LocationId = location.LocationId,
                    LocationCode = location.LocationCode,
                    PrimaryDescription = _labelHistory.PrimaryDescription,
                    Qty = labelCount,
                    UserName = AppSettings.UserSession?.Username,
                    TimeStamp = DateTime.Now,
                    PrintDateTimestamp = DateTimeOffset.Now.ToUnixTimeSeconds(),
                    Custom = _labelHistory.Custom,
                    LabelData = ZPLData,
                    LabelImage = _labelHistory.LabelImage,
                    AccountId = location.AccountId,
                    AccountDescription = AppSettings.UserSession?.AccountDescription,
                    EndUserLoginId = AppSettings.UserSession.EndUserLoginId,
                    FullName = AppSettings.UserSession?.FullName,
                    LocationDescription = location.Description,
                    ExpDate = _labelHistory.ExpDate,
                    FoodItemDescription = _labelHistory.FoodItemDescription,
                    LabelTemplateDescription = _labelHistory.LabelTemplateDescription,
                    Reprint = "REPRINT",
                    Printer = SelectedPrinterSetup.PrinterName,
                    DeviceId = _labelHistory.DeviceId
                });
            }
            catch (Exception ex)
            {
                // Rethrows with only the message, so ExecutePrint's catch shows that text in its
                // alert.
                throw new Exception(ex.Message);
            }

            return Task.CompletedTask;
        }
    }
}
