/*
 * Backs a label list screen. It loads food items into a cached list, filters them by the current
 * category and the search text, orders them by description in either direction and exposes the
 * result as LabelList for binding. The constructor and RefreshData fill the cache in the
 * background, and InitAsync and Init apply the category passed in on navigation. Search,
 * SortFoodItems and ChangeDisplayName all work on that same foodItems cache and on the sort and
 * description choices kept in Preferences. Tapping an item sets IsPrintPreviewClick, builds its
 * label image in the background and pushes the preview page.
 */
using CalroLix.DataSources;
using CalroLix.Interfaces;
using CalroLix.LiteViews;
using CalroLix.Pages;
using CalroLix.Properties;
using SharedClasses.DataSources;
using SharedClasses.Model;
using SharedClasses.Utilities;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SharedClasses.ViewModel
{
    public class LabelViewModel : BaseViewModel<CategoryListDisplay?>
    {
        private ObservableCollection<FoodItemsDisplay> labelList;
        private string showCategory;
        /// <summary>
        /// Cache of the loaded items across every category; LabelList is built from it by filtering
        /// and sorting.
        /// </summary>
        private List<FoodItemsDisplay> foodItems;
        private SettingsDataSource sds;
        private FoodItemsDisplay _selectedFid;
        private bool _isAltDescVisible;

        /// <summary>
        /// Raised with the tapped item as sender and its rendered label bitmap; being static, a
        /// subscriber hears previews from every instance of this view model.
        /// </summary>
        public static EventHandler<SKBitmap> eventHandler;

        /// <summary>
        /// Read from Preferences when the instance is built; the SelectedDescription getter can
        /// override it when secondary descriptions are turned off.
        /// </summary>
        private int selectedDescription = Preferences.Get("DescriptionToggle", SettingsData.DescToggle.First);
        private int selectedSort = Preferences.Get("SortToggle", SettingsData.SortToggle.First);
        /// <summary>
        /// Holds the last search as a deferred LINQ query, so it is evaluated again each time it is
        /// enumerated.
        /// </summary>
        private IEnumerable<FoodItemsDisplay> items;
        public List<string> DescriptionToggle { get; } = new List<string>
        {
            AppResources.primary_description,
            AppResources.secondary_description
        };

        private readonly IActivityIndicatorService indicatorService = DependencyService.Resolve<IActivityIndicatorService>();
        /// <summary>
        /// Serialises only the body of GetFoodItems.
        /// </summary>
        private readonly object lockObj = new object();
        private BuildLabel _buildLabel = new();

        public LabelViewModel(INavService navService) : base(navService)
        {
            this.Title = AppResources.labels;
            this.IsBackButtonVisible = true;
            this.ShowCategories = new Command(async (obj) => await this.CategoryPage(obj).ConfigureAwait(false));
            this.IsAltDescVisible = this.SecondaryDescriptionToggle();
            // Starts the background load and resets the category to all; the constructor returns
            // before any data arrives.
            this.RefreshData(null);
            this.RefreshDataCommand = new Command(this.RefreshData);
        }

        public string PreviousText { get; set; }

        public static int DefaultSelected => 0;

        private string searchTerm { get; set; }

        /// <summary>
        /// Each change triggers Search, which updates LabelList from a background task after this
        /// setter has returned.
        /// </summary>
        public string SearchTerm
        {
            get => this.searchTerm;
            set
            {
                this.searchTerm = value;
                this.Search(value);
                this.OnPropertyChanged(nameof(this.SearchTerm));
            }
        }

        public string ShowCategory
        {
            get => this.showCategory;
            set
            {
                this.showCategory = value;
                this.OnPropertyChanged(nameof(this.ShowCategory));
            }
        }

        /// <summary>
        /// Expression-bodied, so every read of this property creates a new Command.
        /// </summary>
        public Command TappedSelectionCommand => new Command<FoodItemsDisplay>(async (obj) =>
        {
            await this.PrintPreview(obj);
        });

        internal CategoryListDisplay? cid { get; set; }

        public ICommand ShowCategories { get; set; }

        public ICommand SearchBarTextChanged { get; set; }

        public FoodItemsDisplay SelectedItem { get; set; }

        public FoodItemsDisplay SelectedFid { get => _selectedFid; set => this.SetProperty(ref this._selectedFid, value); }

        /// <summary>
        /// Index 0 means ascending and 1 descending, matching the SelectedSort checks in
        /// SortFoodItems and GetFoodItems.
        /// </summary>
        public List<string> SortBy => new List<string>
        {
            "A to Z",
            "Z to A"
        };

        public int SelectedSort
        {
            get => this.selectedSort;
            set
            {
                // Negative indexes such as -1 from an empty picker are ignored, as is re-selecting
                // the current sort.
                if (value >= 0 && this.selectedSort != value)
                {
                    this.selectedSort = value;
                    // Reorders the current LabelList rather than the whole cache, so an active
                    // category or search filter is kept.
                    this.SortFoodItems(this.LabelList.ToList());
                    Preferences.Set("SortToggle", value);
                    this.OnPropertyChanged(nameof(this.SelectedSort));
                    this.OnPropertyChanged("LabelList");
                }
            }
        }

        public int SelectedDescription
        {
            get
            {
                // When settings turn secondary descriptions off, reading this property also writes
                // First back to Preferences and ignores the field.
                if (!this.SecondaryDescriptionToggle())
                {
                    Preferences.Set("DescriptionToggle", SettingsData.DescToggle.First);
                    return SettingsData.DescToggle.First;
                }
                else
                {
                    return this.selectedDescription;
                }
            }
            set
            {
                if (value >= 0 && this.selectedDescription != value)
                {
                    this.selectedDescription = value;
                    // Rewrites Description on the cached items in the background; the list is not
                    // re-sorted here.
                    this.ChangeDisplayName();
                    this.OnPropertyChanged(nameof(this.SelectedDescription));
                    Preferences.Set("DescriptionToggle", value);
                }
            }
        }

        public bool IsAltDescVisible { get => _isAltDescVisible; set => this.SetProperty(ref this._isAltDescVisible, value); }


        public ObservableCollection<FoodItemsDisplay> LabelList
        {
            get => this.labelList;
            set
            {
                this.labelList = value;
                this.OnPropertyChanged(nameof(this.LabelList));
            }
        }

        public bool IsPrintPreviewClick { get; set; }

        public async override Task InitAsync<T>(T arg)
        {
            // Any argument that is not a CategoryListDisplay counts as no category and shows "All
            // Categories".
            var category = arg as CategoryListDisplay;
            this.ShowCategory = category?.Description ?? "All Categories";
            this.IsAltDescVisible = this.SecondaryDescriptionToggle();

            // The load runs off the calling thread and the returned task finishes before it does;
            // any exception is swallowed, and the indicator is still hidden.
            _ = Task.Run(async () =>
            {

                try
                {
                    // Reloads when the cache is empty or LiteLabelView is flagged for refresh,
                    // then clears that flag so the next visit reuses the cache.
                    if (this.foodItems == null || !this.foodItems.Any() || AppSettings.PagesForDataRefresh.Any(l => l.Equals(typeof(LiteLabelView))))
                    {
                        this.LabelList = new ObservableCollection<FoodItemsDisplay>(this.GetFoodItems(true));
                        AppSettings.PagesForDataRefresh.Remove(typeof(LiteLabelView));
                    }
                    // A new non-null category is stored in cid; CategoryId 0 stands for all
                    // categories and sorts the whole cache.
                    if (category != cid && category != null)
                    {
                        cid = category;
                        if (category.CategoryId == 0)
                        {
                            this.SortFoodItems(this.foodItems);
                        }
                        else
                        {
                            this.SortFoodItems(this.foodItems.Where(c => c.CategoryId == category.CategoryId).ToList());
                        }
                    }
                    else if (cid == null && !IsPrintPreviewClick)
                    {
                        // Reached when no category was passed or it equals cid; with no category
                        // chosen and no print preview pending, the whole cache is shown sorted.
                        this.SortFoodItems(this.foodItems);
                    }
                    this.indicatorService.HideIndicatorPage();
                    // The flag covers a single InitAsync call, so it is reset here.
                    IsPrintPreviewClick = false;
                }
                catch (Exception ex)
                {
                    this.indicatorService.HideIndicatorPage();
                    IsPrintPreviewClick = false;
                }
            });
        }

        /// <summary>
        /// Synchronous counterpart of InitAsync: GetFoodItems loads the cache only if it is empty,
        /// then filters it by this cid and sorts it.
        /// </summary>
        public override void Init(CategoryListDisplay cid)
        {
            this.ShowCategory = cid?.Description ?? "All Categories";
            this.cid = cid;
            this.LabelList = new ObservableCollection<FoodItemsDisplay>(this.GetFoodItems());
            this.indicatorService.HideIndicatorPage();
        }

        private async Task CategoryPage(object obj)
        {
            if (this.CanNavigate())
            {
                // dictEvent is a shared static dictionary, so it is cleared first to send only
                // this button event.
                TrackEvent.dictEvent.Clear();
                TrackEvent.dictEvent.Add("Button", "Category Tapped");
                TrackEvent.TrackThisEvent(TrackEvent.dictEvent);

                // Opens the category picker with argument 0.
                await this.NavService.NavigateTo<CategoryViewModel, int>(0).ConfigureAwait(false);
            }
        }

        public override async Task ClearDataOnBack<T>(T arg)
        {
            // Clearing cid makes the next InitAsync treat any passed category as new.
            this.cid = null;
            AppSettings.NavArg = null;
        }

        private async Task PrintPreview(FoodItemsDisplay fid)
        {
            // Tells the next InitAsync that receives no category to leave the list as it is.
            this.IsPrintPreviewClick = true;
            try
            {
                var pg = new PrintPreviewPage();
                // The image is built alongside the navigation and reaches listeners only through
                // eventHandler, possibly before or after the page is pushed.
                _ = Task.Run(async () =>
                {
                    SKBitmap image = await _buildLabel.CreateLabelPreview(fid).ConfigureAwait(false);
                    eventHandler?.Invoke(fid, image);
                });

                AppSettings.NavArg = fid;
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    // Clears any parent already set on the page before it is pushed.
                    pg.Parent = null; //to remove exception on uwp that show parent already set
                    // PushAsync runs on the main thread; false turns off the transition animation.
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(pg, false).ConfigureAwait(false);
                });
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Example: with cid.CategoryId 3 and SelectedSort 1, it returns only category 3 items in Z
        /// to A order; the cache is reloaded only when empty or forced.
        /// </summary>
        private IList<FoodItemsDisplay> GetFoodItems(bool isForceUpdate = false)
        {
            lock (this.lockObj)
            {
                // The cache holds every category, so another category can be picked from it; the
                // list returned holds only the current category.
                if ((this.foodItems == null || !this.foodItems.Any()) || isForceUpdate)
                {
                    this.foodItems = FoodItemDataSource.GetFoodItems(0, this.SelectedDescription);
                }
                // A null cid or a CategoryId of 0 lets every cached item through.
                var shown = this.foodItems.Where(fi => (this.cid?.CategoryId ?? 0) == 0 || fi.CategoryId == this.cid.CategoryId);
                if (this.SelectedSort == 1) {
                    return shown.OrderByDescending(fi => fi.Description).ToList();
                }
                return shown.OrderBy(fi => fi.Description).ToList();

            }
        }

        private void Search(string pValue)
        {
            _ = Task.Run(() =>
            {
                // Blank input restores the current category's items in cache order, without
                // sorting.
                if (string.IsNullOrWhiteSpace(pValue))
                {
                    this.LabelList = (cid != null && this.cid.CategoryId > 0)
                    ? new ObservableCollection<FoodItemsDisplay>(this.foodItems.Where(i => i.CategoryId == this.cid?.CategoryId))
                    : new ObservableCollection<FoodItemsDisplay>(this.foodItems);

                    return;
                }
                // Terms of one or two characters leave LabelList unchanged.
                if (pValue.Length >= 3)
                {
                    if (this.foodItems != null)
                    {
                        if (this.cid != null && this.cid.CategoryId > 0)
                        {
                            items = this.foodItems.Where(i => i.Description.Contains(pValue, StringComparison.InvariantCultureIgnoreCase) && i.CategoryId == this.cid?.CategoryId);
                        }
                        else
                        {
                            items = this.foodItems.Where(i => i.Description.Contains(pValue, StringComparison.InvariantCultureIgnoreCase));
                        }

                        if (items != null)
                        {
                            // Resets each match's Description from its primary or secondary text,
                            // falling back to primary when secondary is blank; because items is
                            // deferred, building the collection runs the filter again against the
                            // new text.
                            foreach (var item in items)
                            {
                                item.Description = this.SelectedDescription == SettingsData.DescToggle.First ? item.PrimaryDescription :
                               string.IsNullOrWhiteSpace(item.SecondaryDescription) ? item.PrimaryDescription : item.SecondaryDescription;
                            }

                            this.LabelList = new ObservableCollection<FoodItemsDisplay>(items);
                            this.OnPropertyChanged("LabelList");
                        }
                    }
                }
            });

        }

        private void SortFoodItems(List<FoodItemsDisplay> displays)
        {
            try
            {
                // Null or empty input leaves LabelList unchanged.
                if (displays == null || !displays.Any())
                {
                    return;
                }

                if (this.SelectedSort == 1)
                {
                    this.LabelList = new ObservableCollection<FoodItemsDisplay>(displays.OrderByDescending(fi => fi.Description));
                }
                else
                {
                    this.LabelList = new ObservableCollection<FoodItemsDisplay>(displays.OrderBy(fi => fi.Description));
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void ChangeDisplayName()
        {
            try
            {
                if (this.foodItems != null)
                {
                    // Changes the shared item objects from a background task, so the new text
                    // shows once the list is rebuilt.
                    _ = Task.Run(() =>
                   {
                        foreach (var fid in this.foodItems)
                       {
                           fid.Description = this.SelectedDescription == SettingsData.DescToggle.First ? fid.PrimaryDescription :
                               string.IsNullOrWhiteSpace(fid.SecondaryDescription) ? fid.PrimaryDescription : fid.SecondaryDescription;
                       }
                   });
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void RefreshData(object obj)
        {
            // The load is not awaited, so cid and the header below are reset before it completes;
            // it then shows the whole cache sorted.
            Task.Run(async () =>
            {
                this.foodItems = await FoodItemDataSource.GetFoodItemsAsync(0, this.SelectedDescription);
                this.SortFoodItems(this.foodItems);
                this.IsAltDescVisible = this.SecondaryDescriptionToggle();
            });
            this.cid = null;
            this.ShowCategory = cid?.Description ?? "All Categories";
        }

        private bool SecondaryDescriptionToggle()
        {
            // The settings source is created on first use and reused.
            if (this.sds == null)
            {
                this.sds = new SettingsDataSource();
            }

            // Missing settings count as secondary descriptions being off.
            return this.sds.GetSettings()?.DisplaySecondaryDescription ?? false;
        }

        public async override Task NavigatingFromAsync(string viewModelName)
        {
            // Reloads only when the name passed in matches the WebServiceData type name.
            if (typeof(WebServiceData).Name.Equals(viewModelName))
            {
                this.RefreshData(null);
            }
        }
    }
}
