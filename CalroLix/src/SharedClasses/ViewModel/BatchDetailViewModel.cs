/*
 * Drives the batch detail screen as one shared instance: it loads a batch's food items, the
 * printers and the label templates, and turns the selected template's prompt-enabled elements into
 * input fields. Items come either from the data source or from the list that BatchViewModel hands
 * over through its static event. The user changes per-item quantities, and printing builds label
 * data for every item whose quantity is above zero. On Android that data is one combined string;
 * on iOS there is one string per item. Each printed item is also kept as a LogLabel and later
 * written as a label history row. InitAsync fixes the load order (items, printer, templates,
 * prompt layout), and the print path dereferences the selected printer and template.
 */
using SharedClasses.CustomControls;
using SharedClasses.DataSources;
using SharedClasses.Model;
using SharedClasses.PrintingLogic;
using SharedClasses.UIModel;
using SharedClasses.Utilities;
using Newtonsoft.Json;
using CalroLix.DataSources;
using CalroLix.Interfaces;
using CalroLix.LiteViews;
using CalroLix.Pages;
using CalroLix.Properties;
using SkiaSharp;
using System.ComponentModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using CalroLix;

namespace SharedClasses.ViewModel
{
    public sealed class BatchDetailViewModel : BaseViewModel
    {
        #region Singleton  
        /// <summary>
        /// ExecutionAndPublication lets only one thread run the factory, so concurrent first reads
        /// of Instance still get a single view model.
        /// </summary>
        private static readonly Lazy<BatchDetailViewModel> instance =
            new Lazy<BatchDetailViewModel>(() => new BatchDetailViewModel(), LazyThreadSafetyMode.ExecutionAndPublication);
        public static BatchDetailViewModel Instance => instance.Value;
        #endregion  

        #region Variable Declaration
        /// <summary>
        /// Each data source is built with its parameterless constructor on the first read of Value,
        /// not when the view model is created.
        /// </summary>
        private readonly Lazy<BatchItemDataSource> _batchItemData;
        private readonly Lazy<LabelTemplateDataSource> _labelTemplateDataSource;
        /// <summary>
        /// Base height of the sub header without prompts. The constructor sets it to 111 on tablets
        /// and 145 elsewhere, and the PromtFieldHeight setter adds the prompt area on top of it.
        /// </summary>
        private double defaultHeightSubHeader = 145;
        /// <summary>
        /// When true, LoadBatchFoodItemDetails fetches the items by batch ID. The BatchViewModel
        /// event handler sets it to false so the list it received is used instead.
        /// </summary>
        public bool refreshBatchFood = true;
        /// <summary>
        /// Starts with one free slot so DecidePromtLayout passes normally run one at a time.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreSlimPromt = new SemaphoreSlim(1, 2);
        /// <summary>
        /// Created on the first print and reused for every later print's busy indicator.
        /// </summary>
        private ContentPage _dilogPrintPage;
        private PrinterSetup printerSetup;
        private UIBatch _uIBatch;
        /// <summary>
        /// Count of required prompts in the current layout. It feeds the extra height reserved for
        /// required markers.
        /// </summary>
        private int requiredCount;
        private double requiredFeildHeight;
        /// <summary>
        /// On Android this holds one string with every item's label data; on iOS it holds one
        /// string per printed item.
        /// </summary>
        private List<string> labelListToPrint = new();
        public List<string> DescriptionToggle { get; } = new() { AppResources.primary_description, AppResources.secondary_description };
        /// <summary>
        /// Read from preferences once, when the singleton is built. 0 means primary description;
        /// any other value means secondary.
        /// </summary>
        private int _selectedDescription = Preferences.Get("DescriptionToggle", 0);
        private FoodItemsDisplay _foodItemsDisplay;
        /// <summary>
        /// One entry per printed item. PrintAction clears it and SaveLabelHistory turns each entry
        /// into a history row.
        /// </summary>
        private readonly List<LogLabel> logLabels = new();
        private string _printBackgroundColor = "#0081C6";
        private string _printButtonImage = "printIcon.png";
        private bool _isPrintEnabled = true;
        /// <summary>
        /// True when the batch detail page or lite view is queued in PagesForDataRefresh. It forces
        /// printers and templates to reload, and ClearDataOnBack dequeues those pages.
        /// </summary>
        public bool isRefreshData = false;
        /// <summary>
        /// Template found through a food item's own LabelTemplateId. While it is the selected
        /// template, printing uses each item's own template and type.
        /// </summary>
        LabelTemplate _firstDefault;
        /// <summary>
        /// Working list behind BatchFoodItemList; the observable collection is rebuilt from it
        /// after loads and description changes.
        /// </summary>
        private List<UIBatchFoodItemModel> items;
        private int skipItemCnt;
        #endregion Variable Declaration

        #region Constructor
        /// <summary>
        /// Private so that Instance is the only way to get the view model.
        /// </summary>
        private BatchDetailViewModel()
        {
            IsBackButtonVisible = true;
            IsVisibleFooter = false;
            _batchItemData = new Lazy<BatchItemDataSource>();
            _labelTemplateDataSource = new Lazy<LabelTemplateDataSource>();
            defaultHeightSubHeader = Device.Idiom == TargetIdiom.Tablet ? 111 : 145;
            SubHeaderHeight = defaultHeightSubHeader;
            // Subscribes only while the static event is empty. Because the constructor runs once,
            // this adds at most one handler.
            if (BatchViewModel.batchDetailsEventHandler == null) { BatchViewModel.batchDetailsEventHandler += batchDetailsEventHandlerAction; }
        }

        /// <summary>
        /// Takes the batch and its items from BatchViewModel and turns off the fetch, so the passed
        /// list is shown without a second load. It then runs the same initialisation as navigation.
        /// </summary>
        public async void batchDetailsEventHandlerAction(object obj, List<UIBatchFoodItemModel> bItems)
        {
            items = bItems; refreshBatchFood = false;
            await InitAsync(obj);
        }

        /// <summary>
        /// Only a UIBatch argument does any work. Resetting tappedCount lets PrintAction run again
        /// for the newly opened batch.
        /// </summary>
        public async override Task InitAsync<T>(T arg)
        {
            skipItemCnt = 0; tappedCount = 0;
            if (arg is UIBatch batch)
            {
                Title = batch.BatchName;
                _uIBatch = batch;
                try
                {
                    // Prompts sit two per row, so each takes half the screen minus a margin. For
                    // example, a width of 800 gives 368.
                    PromptFieldWidth = App.ScreenWidth / 2 - 32;
                    isRefreshData = AppSettings.PagesForDataRefresh.Any(l => l.Equals(typeof(BatchDetailPage)) || l.Equals(typeof(LiteBatchDetailView)));
                    await LoadBatchFoodItemDetails();
                    // The template choice reads the printer's template, so the printer comes first.
                    await LoadPrinterSetup();
                    LoadLabelTemplate();
                    await DecidePromtLayout();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    TrackEvent.TrackThisError(ex, "InitAsync");
                }
                finally
                {
                    // Raised in finally so the empty-state binding updates even when loading
                    // threw.
                    OnPropertyChanged(nameof(ZeroBatchFoodItemList));
                }
            }
        }

        public async override Task NavigatingFromAsync(string viewModelName) { }
        #endregion Constructor

        #region Public Properties
        /// <summary>
        /// Changing the value recomputes every item's display name and re-sorts the list.
        /// </summary>
        public int SelectedDescription
        {
            get => _selectedDescription;
            set
            {
                if (SetProperty(ref _selectedDescription, value))
                {
                    ChangeDisplayName();
                }
            }
        }

        private bool _IsAltDescVisible;
        public bool IsAltDescVisible { get { return _IsAltDescVisible; } set { SetProperty(ref _IsAltDescVisible, value); } }

        private ObservableCollection<UIBatchFoodItemModel> _batchFoodItemList;
        public ObservableCollection<UIBatchFoodItemModel> BatchFoodItemList
        {
            get => _batchFoodItemList;
            set => SetProperty(ref _batchFoodItemList, value);
        }

        /// <summary>True when the batch has no food items; raised by name when a load finds none.</summary>
        public bool ZeroBatchFoodItemList => BatchFoodItemList == null || !BatchFoodItemList.Any();

        private ObservableCollection<LabelTemplate> _labelTemplates;
        public ObservableCollection<LabelTemplate> LabelTemplates
        {
            get => _labelTemplates;
            set => SetProperty(ref _labelTemplates, value);
        }

        public ObservableCollection<PrinterSetup> _printerSetups;
        public ObservableCollection<PrinterSetup> PrinterSetups
        {
            get => _printerSetups;
            set => SetProperty(ref _printerSetups, value);
        }

        private PrinterSetup _selectedPrinterSetup;
        /// <summary>
        /// Null is ignored, so a failed lookup keeps the earlier printer. The printerSetup field is
        /// kept in step because the print path reads that field.
        /// </summary>
        public PrinterSetup SelectedPrinterSetup
        {
            get => _selectedPrinterSetup;
            set
            {
                if (value != null && SetProperty(ref _selectedPrinterSetup, value))
                {
                    printerSetup = SelectedPrinterSetup;
                    ValidatePrinterUserIteraction();
                }
            }

        }

        private LabelTemplate _selectedLabelTemplate;
        /// <summary>
        /// Null is ignored. Each real change rebuilds the prompt fields for the new template; that
        /// task is not awaited.
        /// </summary>
        public LabelTemplate SelectedLabelTemplate
        {
            get => _selectedLabelTemplate;
            set
            {
                if (value != null && SetProperty(ref _selectedLabelTemplate, value))
                {
                    DecidePromtLayout();
                }
            }
        }

        /// <summary>
        /// Each read of a command property creates a new Command instance.
        /// </summary>
        public Command AddLabelCount => new Command<UIBatchFoodItemModel>(obj => AddLabelCountAction(obj));
        public Command SubtractLabelCount => new Command<UIBatchFoodItemModel>(obj => SubtractLabelCountAction(obj));
        public Command PrintCommand => new Command(async (obj) => await PrintAction(obj));
        public Command ThresholdReachedCommand => new Command(ThresholdReachedAction);
        public Command SavePrinterCommand => new Command(async (obj) => await SavePrinter(obj));

        public string PrintBackgroundColor
        {
            get => _printBackgroundColor;
            set => SetProperty(ref _printBackgroundColor, value);
        }

        public string PrintButtonImage
        {
            get => _printButtonImage;
            set => SetProperty(ref _printButtonImage, value);
        }

        private bool _isVisiblePromptTemplate;
        public bool IsVisiblePromptTemplate
        {
            get => _isVisiblePromptTemplate;
            set => SetProperty(ref _isVisiblePromptTemplate, value);
        }


        public bool IsPrintEnabled
        {
            get => _isPrintEnabled;
            set => SetProperty(ref _isPrintEnabled, value);
        }

        ObservableCollection<PromptFields> promptFieldsContent;
        public ObservableCollection<PromptFields> PromptFieldContent
        {
            get => promptFieldsContent; set => SetProperty(ref promptFieldsContent, value);
        }

        private double _promtFieldHeight;
        public double PromtFieldHeight
        {
            get => _promtFieldHeight;
            // Setting the prompt height also resizes the sub header. For example, on a tablet a
            // 130 prompt area gives 111 + 130 = 241, and 0 restores the base 111.
            set
            {
                SetProperty(ref _promtFieldHeight, value);
                SubHeaderHeight = PromtFieldHeight > 0 ? defaultHeightSubHeader + PromtFieldHeight : defaultHeightSubHeader;
            }
        }

        private double _subHeaderHeight;
        public double SubHeaderHeight { get { return _subHeaderHeight; } set { SetProperty(ref _subHeaderHeight, value); } }

        private double _promptFieldWidth;
        public double PromptFieldWidth { get { return _promptFieldWidth; } set { SetProperty(ref _promptFieldWidth, value); } }
        #endregion Public Properties

        #region Logic
        /// <summary>
        /// A missing batch, or a FoodItemCount of 0, yields an empty list without fetching, even if
        /// the event handed over items.
        /// </summary>
        private async Task LoadBatchFoodItemDetails()
        {
            if (_uIBatch != null && _uIBatch.FoodItemCount > 0)
            {
                if (refreshBatchFood)
                {
                    items = await _batchItemData.Value.GetBatchFoodItemByBatchIDAsync(_uIBatch.BatchID);
                }
                if (items == null || !items.Any())
                {
                    // No items: nothing of the previous batch stays to be shown or printed.
                    items = new List<UIBatchFoodItemModel>();
                    BatchFoodItemList = new ObservableCollection<UIBatchFoodItemModel>(items);
                    OnPropertyChanged(nameof(ZeroBatchFoodItemList));
                    return;
                }
                // Prepares each item for display: it copies the quantity into its text, picks the
                // display name (secondary only when selected and not blank), resolves the icon
                // image and normalises the colour string.
                items.ForEach(b => { b.QuantityStr = b.Quantity.ToString(); b.DisplayName = SelectedDescription == 0 ? b.PrimaryDescription : string.IsNullOrWhiteSpace(b.SecondaryDescription) ? b.PrimaryDescription : b.SecondaryDescription; b.ImageSource = b.IconName.SetImageSource(); b.Color = b.Color.SetHashForMissingHexacode(); });
                BatchFoodItemList = new ObservableCollection<UIBatchFoodItemModel>(items);
                // The description toggle is shown only when the settings enable secondary
                // descriptions.
                IsAltDescVisible = SecondaryDescriptionToggle();
            }
            else
            {
                items = new List<UIBatchFoodItemModel>();
                BatchFoodItemList = new ObservableCollection<UIBatchFoodItemModel>(items);
            }
            if (BatchFoodItemList == null || !BatchFoodItemList.Any()) { OnPropertyChanged(nameof(ZeroBatchFoodItemList)); }
        }

        private void ThresholdReachedAction(object obj)
        {
        }

        /// <summary>
        /// Runs on the thread pool. The lists are fetched when missing or when a refresh is queued,
        /// so the property changes are raised from a background thread.
        /// </summary>
        private Task LoadPrinterSetup()
        {
            return Task.Run(async () =>
            {
                if (PrinterSetups == null || isRefreshData)
                {
                    var printers = await PrinterSetupDataSource.GetPrinterSetupAsync();
                    PrinterSetups = printers != null ? new ObservableCollection<PrinterSetup>(printers) : new ObservableCollection<PrinterSetup>();
                }
                if (SelectedPrinterSetup == null || isRefreshData)
                {
                    printerSetup = await PrinterSetupDataSource.GetActivePrinterSetupAsync();
                    // Falls back to the first printer when no printer is active. If the active
                    // printer's ID is not in the list, the result is null and the setter keeps the
                    // earlier selection.
                    SelectedPrinterSetup = printerSetup == null ? PrinterSetups?.FirstOrDefault() : PrinterSetups?.FirstOrDefault(p => p.PrinterSetupId == printerSetup.PrinterSetupId);
                }
            });
        }

        /// <summary>
        /// The work is started but not awaited, so InitAsync moves on to the prompt layout first.
        /// The later template selection runs its own layout pass through the SelectedLabelTemplate
        /// setter.
        /// </summary>
        private void LoadLabelTemplate()
        {
            Task.Run(() =>
            {
                if (LabelTemplates == null || isRefreshData)
                {
                    List<LabelTemplate> tmp = _labelTemplateDataSource.Value.GetAllLabelTemplates(executeChild: true);
                    LabelTemplates = new ObservableCollection<LabelTemplate>(tmp);
                }
                UpdateSelectedTemplate();
            });
        }

        /// <summary>
        /// Chooses the template from the first item with a LabelTemplateId above zero, then the
        /// printer's template, then the first template. For example, item IDs 0, 7, 9 pick 7. If 7
        /// is not in the list, the ?? goes straight to the first template, not to the printer's
        /// one.
        /// </summary>
        private void UpdateSelectedTemplate()
        {
            var bfi = BatchFoodItemList.FirstOrDefault(b => b.LabelTemplateId > 0);
            SelectedLabelTemplate = ((bfi != null && bfi.LabelTemplateId > 0) ? _firstDefault = LabelTemplates.FirstOrDefault(lt => lt.LabelTemplateId == bfi.LabelTemplateId)
                : LabelTemplates.FirstOrDefault(lt => lt.LabelTemplateId == SelectedPrinterSetup?.LabelTemplateId)) ?? LabelTemplates.FirstOrDefault();
        }

        /// <summary>
        /// Reapplies the description choice, re-sorts by Description and then DisplayName, and
        /// reselects the template. Any exception is swallowed.
        /// </summary>
        private void ChangeDisplayName()
        {
            try
            {
                if (items != null)
                {
                    foreach (UIBatchFoodItemModel b in items)
                    {
                        b.DisplayName = SelectedDescription == 0 ? b.PrimaryDescription : string.IsNullOrWhiteSpace(b.SecondaryDescription) ? b.PrimaryDescription : b.SecondaryDescription;
                    }
                    BatchFoodItemList = new ObservableCollection<UIBatchFoodItemModel>(items.OrderBy(n => n.Description).ThenBy(n => n.DisplayName));
                    UpdateSelectedTemplate();
                }
            }
            catch (Exception) { }
        }

        private void SubtractLabelCountAction(UIBatchFoodItemModel obj)
        {
            // Quantity stops at zero; a null item or a zero quantity leaves everything unchanged.
            if (obj == null || obj.Quantity <= 0) { return; }
            obj.QuantityStr = (--obj.Quantity).ToString();
        }

        private void AddLabelCountAction(UIBatchFoodItemModel obj)
        {
            if (obj == null) { return; }
            obj.QuantityStr = (++obj.Quantity).ToString();
        }

        private async Task DecidePromtLayout()
        {
            // Waits at most 1000 ms for another pass to release; the code goes on after that time
            // either way.
            await _semaphoreSlimPromt.WaitAsync(1000).ConfigureAwait(false);
            try
            {
                // Old prompts lose their PropertyChanged handler before new ones are built, so
                // edits to prompts that are no longer shown do not revalidate printing.
                promptFieldList.Clear();
                UnSubcribedEvents();
                PromptFieldContent = new ObservableCollection<PromptFields>();
                //hide promt if no prompts
                if (SelectedLabelTemplate == null || SelectedLabelTemplate.LabelElements == null || !SelectedLabelTemplate.LabelElements.Any())
                {
                    ValidatePrinterUserIteraction();
                    IsVisiblePromptTemplate = false;
                    PromtFieldHeight = 0;
                    return;
                }
                // Only elements flagged as prompts become input fields. A template with none hides
                // the prompt area and collapses its height to 0.
                var labelElementsWIthPromt = SelectedLabelTemplate.LabelElements.Where(e => e.IsPromtEnable).ToList();
                if (labelElementsWIthPromt == null || !labelElementsWIthPromt.Any())
                {
                    ValidatePrinterUserIteraction();
                    IsVisiblePromptTemplate = false;
                    PromtFieldHeight = 0;
                    return;
                }
                IsVisiblePromptTemplate = true;
                requiredCount = 0;
                // Time in seconds that saved prompt text stays valid. It defaults to 30 when the
                // setting is missing, not a number, or zero or below.
                var userInfo = UserInfoDataSource.GetUserInfo("Prompt Preservation");
                int.TryParse(userInfo?.Value, out ppTime);
                ppTime = (ppTime <= 0) ? 30 : ppTime;
                userInfo = UserInfoDataSource.GetUserInfo("PromptFieldContent");
                // Saved text is reused only when it was stored less than ppTime - 3 seconds ago.
                // With 30, text saved 20 s ago is reused and text saved 28 s ago is discarded.
                string serializeResult = (userInfo != null && !string.IsNullOrWhiteSpace(userInfo.Value) && DateTime.Now.Ticks >= userInfo.Modified.AddSeconds(ppTime - 3).Ticks) ? string.Empty : userInfo?.Value ?? string.Empty;
                var extListProm = JsonConvert.DeserializeObject<ObservableCollection<PromptFields>>(serializeResult);

                foreach (LabelElement el in labelElementsWIthPromt)
                {
                    // Saved text is matched to the new prompt by Equation. With nothing restored,
                    // the ?. chain leaves PromptText empty.
                    var promptFields = new PromptFields() { Equation = el.Equation, IsRequired = el.IsPromtRequiredEnable, PromptLabel = el.Text, PromptText = extListProm?.FirstOrDefault(pt => pt.Equation == el.Equation)?.PromptText ?? "" };
                    promptFields.LabelElementId = el.LabelElementId;
                    promptFields.LabelTemplateId = el.LabelTemplateId;
                    // Each prompt re-checks the print button whenever its text changes.
                    promptFields.PropertyChanged += PromptFields_PropertyChanged;
                    promptFieldList.Add(promptFields);

                    if (promptFields.IsRequired) { requiredCount++; }
                }
                PromptFieldContent = new ObservableCollection<PromptFields>(promptFieldList);

                // On idioms other than desktop and tablet, no height is computed here, so
                // PromtFieldHeight keeps its earlier value.
                if (Device.Idiom == TargetIdiom.Desktop)
                {
                    // Two prompts fit on each row, so the row count is Count / 2 rounded up: 3
                    // prompts give 2 rows and 5 prompts give 3. Each row with a required prompt
                    // adds 10 for its marker, and a single required prompt adds just 10.
                    requiredFeildHeight = requiredCount == 0 ? 0 : requiredCount == 1 ? 10 : Math.Round((double)PromptFieldContent.Count() / 2, MidpointRounding.AwayFromZero) * 10;
                    // For example, 3 prompts with 2 required give 2 rows: 20 for markers, and a
                    // height of 2 * 70 + 20 = 160. One prompt gives 76 plus 10 when it is
                    // required.
                    PromtFieldHeight = PromptFieldContent == null ? 0 : PromptFieldContent.Count() == 1 ? 76 + requiredFeildHeight : Math.Round((double)PromptFieldContent.Count() / 2, MidpointRounding.AwayFromZero) * 70 + requiredFeildHeight;
                }
                else if (Device.Idiom == TargetIdiom.Tablet)
                {
                    requiredFeildHeight = requiredCount == 0 ? 0 : requiredCount == 1 ? 10 : Math.Round((double)PromptFieldContent.Count() / 2, MidpointRounding.AwayFromZero) * 10;
                    // Same layout as desktop with smaller rows: one prompt is 66, and otherwise
                    // each row is 60. For example, 4 prompts with none required give 120.
                    PromtFieldHeight = PromptFieldContent == null ? 0 : PromptFieldContent.Count() == 1 ? 66 + requiredFeildHeight : Math.Round((double)PromptFieldContent.Count() / 2, MidpointRounding.AwayFromZero) * 60 + requiredFeildHeight;
                }

                ValidatePrinterUserIteraction();
            }
            catch (Exception ex)
            {
                TrackEvent.TrackThisError(ex, "DecidePromtLayout");
            }
            finally
            {
                _semaphoreSlimPromt.Release();
            }
        }

        /// <summary>
        /// Saves the chosen template onto the printer when they differ. If the preview screen holds
        /// a different template or printer, it queues that page for a refresh. Errors are
        /// swallowed.
        /// </summary>
        private async Task SavePrinter(object obj)
        {
            try
            {
                await ClearDataOnBack(0);
                if (SelectedPrinterSetup != null && SelectedPrinterSetup.LabelTemplateId != SelectedLabelTemplate?.LabelTemplateId)
                {
                    await PrinterSetupDataSource.UpdateLabelTemplateAsync(SelectedPrinterSetup, SelectedLabelTemplate);
                }
                if (!AppSettings.PagesForDataRefresh.Any(lt => lt.Equals(typeof(PrintPreviewPage))))
                {
                    // Queues the refresh only when the preview has a selection of its own that
                    // differs, so an empty preview is not queued.
                    if ((PrintPreviewViewModel.Instance.SelectedLabelTemplate != null && PrintPreviewViewModel.Instance.SelectedLabelTemplate?.LabelTemplateId != SelectedLabelTemplate?.LabelTemplateId) || (PrintPreviewViewModel.Instance.SelectedPrinterSetup != null && PrintPreviewViewModel.Instance.SelectedPrinterSetup?.PrinterSetupId != SelectedPrinterSetup?.PrinterSetupId))
                    {
                        AppSettings.PagesForDataRefresh.Add(typeof(PrintPreviewPage));
                    }
                }
            }
            catch (Exception) { }
        }

        private void PromptFields_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only PromptText changes, matched without regard to case, can turn a required prompt
            // from blank to filled.
            if (sender is PromptFields && e.PropertyName.Equals("PromptText", StringComparison.InvariantCultureIgnoreCase))
            {
                ValidatePrinterUserIteraction();
            }
        }

        private void UnSubcribedEvents()
        {
            if (PromptFieldContent != null && PromptFieldContent.Any())
            {
                foreach (var item in PromptFieldContent)
                {
                    item.PropertyChanged -= PromptFields_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Printing is disabled and greyed out when the template or printer is missing, or when any
        /// required prompt is blank; otherwise it is enabled and blue. Both visual properties
        /// follow IsPrintEnabled.
        /// </summary>
        private void ValidatePrinterUserIteraction()
        {
            if (SelectedLabelTemplate == null || SelectedPrinterSetup == null) { IsPrintEnabled = false; PrintBackgroundColor = "#DDDDDD"; PrintButtonImage = "GreyPrintIcon.png"; }
            else { IsPrintEnabled = true; PrintBackgroundColor = "#0081C6"; PrintButtonImage = "printIcon.png"; }

            if (PromptFieldContent != null && PromptFieldContent.Any())
            {
                if (promptFieldsContent.Any(p => p.IsRequired && string.IsNullOrWhiteSpace(p.PromptText))) { IsPrintEnabled = false; PrintBackgroundColor = "#DDDDDD"; PrintButtonImage = "GreyPrintIcon.png"; }
            }
        }

        /// <summary>
        /// Runs on the thread pool. It saves the prompts, sends every item with a positive
        /// quantity, and in finally always navigates back, whether printing succeeded or not.
        /// </summary>
        private void PrintActionAndroid()
        {
            Task.Run(async () =>
            {
                try
                {
                    if (BatchFoodItemList != null)
                    {
                        SavePromptFields();
                        // The Bluetooth service is resolved on the first print and reused
                        // afterwards.
                        bluetooth ??= DependencyService.Resolve<IBluetoothCall>();
                        batchListToPrint = items.Where(b => b.Quantity > 0).ToList();
                        if (batchListToPrint != null && batchListToPrint.Any())
                        {
                            await LabelPrintAndroid(batchListToPrint.ToList()).ConfigureAwait(false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    TrackEvent.TrackThisError(ex, "PrintActionAndroid");
                }
                finally
                {
                    GoBackCommand.Execute(null);
                }
            });
        }

        /// <summary>
        /// All items go into a single string, and only element 0 is sent. A printer whose friendly
        /// name contains DEMO gets nothing sent, but history is still saved.
        /// </summary>
        private async Task LabelPrintAndroid(List<UIBatchFoodItemModel> batchFoodItemList, bool isClose = false)
        {
            totalPrintQty = 0;
            labelListToPrint.Clear();
            if (batchFoodItemList.Any())
            {
                await ExecutePrint(batchFoodItemList).ConfigureAwait(false);
            }
            if (labelListToPrint.Any())
            {
                if (!printerSetup.FriendlyName.Contains("DEMO", StringComparison.OrdinalIgnoreCase))
                {
                    await bluetooth.Print(labelListToPrint[0], printerSetup, true).ConfigureAwait(false);
                }
                SaveLabelHistory();
            }
        }
        List<UIBatchFoodItemModel> batchListToPrint;
        private int labelCountSkip = 0, totalPrintQty = 0;
        private IActivityIndicatorService ind;
        /// <summary>
        /// Returns without printing when no item has a positive quantity or a print already
        /// started. Only InitAsync resets tappedCount. The code dereferences both selections;
        /// IsPrintEnabled is false whenever either of them is null.
        /// </summary>
        private async Task PrintAction(object obj)
        {
            if (items.All(i => i.Quantity <= 0) || tappedCount > 0) { return; }
            tappedCount += 1;

            // Marks the chosen printer active and stores the chosen template and its type on it
            // before printing.
            SelectedPrinterSetup.IsActive = 1;
            SelectedPrinterSetup.LabelTemplateId = SelectedLabelTemplate.LabelTemplateId;
            SelectedPrinterSetup.LabelTypeId = SelectedLabelTemplate.LabelTypeId;
            await PrinterSetupDataSource.UpdateSelectedPrinterAsync(SelectedPrinterSetup);

            labelListToPrint = new List<string>();
            logLabels.Clear();
            ind ??= DependencyService.Get<IActivityIndicatorService>();
            _dilogPrintPage ??= new IndicatorPage { IsVisiblePrinterIndicator = true };
            ind.ShowIndicatorPage(_dilogPrintPage);
            // Runtimes other than Android and iOS show the indicator but start no print.
            if (Device.RuntimePlatform == "Android") { PrintActionAndroid(); }
            else if (Device.RuntimePlatform == "iOS") { PrintActioniOS(); }
        }

        /// <summary>
        /// Runs on the calling thread and starts LabelPrintiOS without awaiting it. The callback it
        /// registers navigates back once the Bluetooth service calls it.
        /// </summary>
        private void PrintActioniOS()
        {
            try
            {
                if (BatchFoodItemList != null)
                {
                    SavePromptFields();
                    bluetooth ??= DependencyService.Resolve<IBluetoothCall>();
                    bluetooth.InvokeNextLabelToPrint = InvokeNextLabelToPrint;
                    batchListToPrint = items.Where(b => b.Quantity > 0).ToList();
                    _ = LabelPrintiOS(batchListToPrint.ToList());
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                TrackEvent.TrackThisError(ex, "PrintActioniOS");
            }
        }
        public void InvokeNextLabelToPrint()
        {
            GoBackCommand.Execute(null);
        }
        /// <summary>
        /// Builds one string per item and sums the quantities. For example, items with quantities 2
        /// and 3 send two strings with a total of 5 through PrintBatch on the main thread.
        /// </summary>
        private async Task LabelPrintiOS(List<UIBatchFoodItemModel> batchFoodItemList)
        {
            totalPrintQty = 0;
            try
            {
                labelListToPrint.Clear();
                foreach (var foodItemModel in batchFoodItemList)
                {
                    if (foodItemModel.Quantity > 0)
                    {
                        await ExecutePrint_iOS(foodItemModel).ConfigureAwait(false);
                        totalPrintQty += foodItemModel.Quantity;
                    }
                }
                if (labelListToPrint.Any() && !(printerSetup.FriendlyName.Contains("DEMO", StringComparison.OrdinalIgnoreCase)))
                {
                    Device.BeginInvokeOnMainThread(async () => { bluetooth.PrintBatch(labelListToPrint, printerSetup, true, totalPrintQty); });
                }
                labelCountSkip += 4; if (totalPrintQty >= 0) { SaveLabelHistory(); }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                TrackEvent.TrackThisError(ex, "LabelPrintiOS");
            }
            finally
            {
                // The indicator is hidden here only when nothing was queued for sending.
                if (labelListToPrint == null || !labelListToPrint.Any()) { ind.HideIndicatorPage(); }
            }
        }

        /// <summary>
        /// Uses one shared StringBuilder and one shared FoodItemsDisplay, overwritten for each
        /// item, so calls must not overlap.
        /// </summary>
        private async Task ExecutePrint(List<UIBatchFoodItemModel> batchFoodItemList)
        {
            sb.Clear();
            if (_foodItemsDisplay == null) { _foodItemsDisplay = new FoodItemsDisplay(); }
            foreach (var foodItemModel in batchFoodItemList)
            {
                if (foodItemModel.Quantity > 0)
                {
                    var bl = new BuildLabel();
                    _foodItemsDisplay.FoodItemId = foodItemModel.FoodItemID;
                    _foodItemsDisplay.LabelTemplateId = 0;
                    _foodItemsDisplay.LabelTypeId = 0;
                    // With the item-derived default selected, each item keeps its own template and
                    // type. Otherwise the item's template is used only when its type matches the
                    // selected template's type. For example, selected type 2 with an item of type
                    // 2 and template 15 gives 15, while an item of type 3 gives 0.
                    if (_firstDefault != null && _firstDefault.LabelTemplateId == SelectedLabelTemplate.LabelTemplateId)
                    {
                        _foodItemsDisplay.LabelTemplateId = foodItemModel.LabelTemplateId;
                        _foodItemsDisplay.LabelTypeId = foodItemModel.LabelTypeId;
                    }
                    else
                    {
                        _foodItemsDisplay.LabelTemplateId = SelectedLabelTemplate.LabelTypeId == foodItemModel.LabelTypeId ? foodItemModel.LabelTemplateId : 0;
                    }
                    _foodItemsDisplay.IsBatchPrint = true;
                    // LabelBitmapString is encoded inside the loop, before the using declaration
                    // disposes the bitmap at the end of the iteration.
                    using var labelBitmap = await bl.CreateLabelPreview(_foodItemsDisplay).ConfigureAwait(false);
                    sb.Append(BuildData.BuildLabelData(bl, printerSetup, foodItemModel.Quantity, _foodItemsDisplay));
                    // ReprintString is read straight after BuildLabelData for the same item, so
                    // the log holds that item's label data.
                    logLabels.Add(new LogLabel
                    {
                        PrinterSetup = printerSetup,
                        BuildLabel = bl,
                        ZPLData = BuildData.ReprintString,
                        FoodItemModel = foodItemModel,
                        LabelBitmap = labelBitmap,
                        LabelTemplateDescription = SelectedLabelTemplate == null ? string.Empty : SelectedLabelTemplate.Description,
                        FoodItemDescription = foodItemModel.PrimaryDescription,
                        LabelBitmapString = EncodeDecodeLogic.EncodeToBase64(labelBitmap),
                        LabelTemplateId = _foodItemsDisplay.LabelTemplateId,
                        LabelTypeId = _foodItemsDisplay.LabelTypeId
                    });
                }
            }
            // Every item's data, each with its quantity built in, ends up as one entry.
            labelListToPrint.Add(sb.ToString());
        }

        /// <summary>
        /// Uses the same template choice as ExecutePrint. DEMO printers get no data queued but
        /// still get a log entry, and an error skips only this item.
        /// </summary>
        private async Task ExecutePrint_iOS(UIBatchFoodItemModel foodItemModel)
        {
            try
            {
                var bl = new BuildLabel();
                if (_foodItemsDisplay == null) { _foodItemsDisplay = new FoodItemsDisplay(); }
                _foodItemsDisplay.FoodItemId = foodItemModel.FoodItemID;
                _foodItemsDisplay.LabelTemplateId = 0;
                _foodItemsDisplay.LabelTypeId = 0;
                if (_firstDefault != null && _firstDefault.LabelTemplateId == SelectedLabelTemplate.LabelTemplateId)
                {
                    _foodItemsDisplay.LabelTemplateId = foodItemModel.LabelTemplateId;
                    _foodItemsDisplay.LabelTypeId = foodItemModel.LabelTypeId;
                }
                else
                {
                    _foodItemsDisplay.LabelTemplateId = SelectedLabelTemplate.LabelTypeId == foodItemModel.LabelTypeId ? foodItemModel.LabelTemplateId : 0;
                }
                _foodItemsDisplay.IsBatchPrint = true;
                SKBitmap labelBitmap = await bl.CreateLabelPreview(_foodItemsDisplay);
                string zplData = BuildData.BuildLabelData(bl, printerSetup, foodItemModel.Quantity, _foodItemsDisplay);
                if (!printerSetup.FriendlyName.Contains("DEMO", StringComparison.OrdinalIgnoreCase)) { labelListToPrint.Add(zplData); }
                logLabels.Add(new LogLabel
                {
                    PrinterSetup = printerSetup,
                    BuildLabel = bl,
                    ZPLData = BuildData.ReprintString,
                    FoodItemModel = foodItemModel,
                    LabelBitmap = labelBitmap,
                    LabelTemplateDescription = SelectedLabelTemplate == null ? string.Empty : SelectedLabelTemplate.Description,
                    FoodItemDescription = foodItemModel.PrimaryDescription,
                    LabelBitmapString = EncodeDecodeLogic.EncodeToBase64(labelBitmap),
                    LabelTemplateId = _foodItemsDisplay.LabelTemplateId,
                    LabelTypeId = _foodItemsDisplay.LabelTypeId
                });

            }
            catch (Exception ex)
            {
                TrackEvent.TrackThisError(ex, "ExecutePrint_iOS");
            }
        }

        private void SavePromptFields()
        {
            // A null prompt collection serializes to "null", which is stored as an empty value.
            // DecidePromtLayout reads it back under the same key.
            string serializeResult = JsonConvert.SerializeObject(PromptFieldContent) == "null" ? "" : JsonConvert.SerializeObject(PromptFieldContent);
            UserInfoDataSource.UpdateUserInfo(new UserInfo() { Key = "PromptFieldContent", Value = serializeResult });
        }

        private void SaveLabelHistory()
        {
            // Writes the history on the thread pool, one row per logged item, using the logLabels
            // list as it stands when the task runs.
            Task.Run(() => { logLabels.ForEach(ll => LogLabelHistory(ll)); });
        }

        /// <summary>
        /// Builds one history row per printed item, and only while a user session exists. The
        /// location is fetched once and cached. Template and type fall back to the printer's when
        /// the log holds 0: a log template of 0 with printer template 12 records 12. Errors go only
        /// to the console.
        /// </summary>
        private void LogLabelHistory(LogLabel log)
        {
            try
            {
                location ??= LocationDataSource.GetLocation();
                custom = BuildCustomString(PromptFieldContent);
                if (AppSettings.UserSession != null)
                {
                    var labelHistory = new LabelHistory()
                    {
                        PrinterSetupId = printerSetup.PrinterSetupId,
                        PrinterId = printerSetup.PrinterId,
                        MediaTypeId = printerSetup.MediaTypeId,
                        LabelTypeId = log.LabelTypeId > 0 ? log.LabelTypeId : printerSetup.LabelTypeId,
                        LabelTemplateId = log.LabelTemplateId > 0 ? log.LabelTemplateId : printerSetup.LabelTemplateId,
                        CategoryId = log.FoodItemModel.CategoryID,
                        FoodItemId = log.FoodItemModel.FoodItemID,
                        FoodItemListId = log.FoodItemModel.FoodItemListID,
                        LocationId = location.LocationId,
                        LocationCode = location.LocationCode,
                        PrimaryDescription = log.FoodItemModel.DisplayName,
                        Qty = log.FoodItemModel.Quantity,
                        UserName = AppSettings.UserSession.Username,
                        TimeStamp = DateTime.Now,
                        PrintDateTimestamp = DateTimeOffset.Now.ToUnixTimeSeconds(),
                        Custom = custom,
                        LabelData = log.ZPLData,
                        LabelImage = log.LabelBitmapString,
                        AccountId = location.AccountId,
                        AccountDescription = AppSettings.UserSession.AccountDescription,
                        EndUserLoginId = AppSettings.UserSession.EndUserLoginId,
                        FullName = AppSettings.UserSession.FullName,
                        LocationDescription = location.Description,
                        ExpDate = log.BuildLabel.ExpDate,
                        FoodItemDescription = log.FoodItemDescription,
                        LabelTemplateDescription = log.LabelTemplateDescription,
                        Printer = printerSetup.PrinterName,
                        DeviceId = AppSettings.UserSession.DeviceId
                    };
                    LabelHistoryDataSource.InsertLabelHistory(labelHistory);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Returns a JSON object keyed by prompt text and valued by entered field value. For
        /// example, prompts with texts A and blank give an object holding only A.
        /// </summary>
        private string BuildCustomString(ObservableCollection<PromptFields> pf)
        {
            var abc = new Dictionary<string, string>();
            foreach (var item in pf)
            {
                // Prompts with empty text are left out. Of two prompts with the same text, the
                // later one's value is kept.
                if (!string.IsNullOrWhiteSpace(item.PromptText)) { abc[item.PromptText] = item.FieldEntryValue; }
            }
            return JsonConvert.SerializeObject(abc);
        }

        private bool SecondaryDescriptionToggle()
        {
            SettingsDataSource dataSource = new();
            // Returns false when no settings record exists.
            return dataSource.GetSettings()?.DisplaySecondaryDescription ?? false;
        }
        #endregion

        /// <summary>
        /// Reused across prints; ExecutePrint clears it before building the next label.
        /// </summary>
        private readonly StringBuilder sb = new();
        /// <summary>
        /// Rebuilt on every layout pass and then copied into PromptFieldContent.
        /// </summary>
        List<PromptFields> promptFieldList = new();

        /// <summary>
        /// Prompt preservation time in seconds, set in DecidePromtLayout.
        /// </summary>
        int ppTime;

        public override async Task ClearDataOnBack<T>(T arg)
        {
            // Dequeues both batch detail views only when this load was a refresh, so the next
            // visit reuses the loaded printers and templates.
            if (isRefreshData) { AppSettings.PagesForDataRefresh.Remove(typeof(BatchDetailPage)); AppSettings.PagesForDataRefresh.Remove(typeof(LiteBatchDetailView)); }
        }

        /// <summary>
        /// Resolved on the first print on either platform and kept for later prints.
        /// </summary>
        IBluetoothCall bluetooth;
        /// <summary>
        /// Cached after the first history write, so later rows reuse the same location.
        /// </summary>
        AccountLocation location;
        /// <summary>
        /// Rebuilt from the current prompts for each history row.
        /// </summary>
        string custom;
    }
}
