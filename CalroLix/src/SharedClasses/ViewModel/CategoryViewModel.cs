/*
 * Loads the category list for a page, puts a synthetic "All Categories" entry first and opens the
 * label page for the category the user picks. LoadData asks CategoryDataSource for the categories
 * of CategoryID and publishes them as CategoryList. LoadData runs from Init, from InitAsync, from
 * a change of sort, and on return from the WebServiceData view. The sort choice is stored in the
 * "SortToggle" preference and read once when the view model is built.
 */
using CalroLix.DataSources;
using CalroLix.Interfaces;
using CalroLix.Properties;
using SharedClasses.Model;
using SharedClasses.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SharedClasses.ViewModel
{
    internal class CategoryViewModel : BaseViewModel<int>
    {
        CategoryListDisplay selectedCategory;

        private readonly CategoryDataSource _cds;
        ObservableCollection<CategoryListDisplay> _CategoryList;
        private bool _isBusy;

        /// <summary>
        /// Index into SortBy: 0 keeps the order the data source returns; 1 ("Z to A") reverses it.
        /// The default is 0 when no preference has been stored.
        /// </summary>
        private int selectedSort = Xamarin.Essentials.Preferences.Get("SortToggle", 0);

        public List<string> SortBy { get; set; } = new List<string>() { "A to Z", "Z to A" };

        public CategoryViewModel(INavService navService) : base(navService)
        {
            BackToLabels = new Command(async () => await BackToLabelPage().ConfigureAwait(false));
            Title = AppResources.select_category;
            IsBackButtonVisible = true;
            _cds = new CategoryDataSource();
            // IsBusy starts true and is cleared only by LoadData, either after a non-empty load or
            // when the load throws.
            IsBusy = true;
        }

        public ICommand BackToLabels { get; set; }

        public CategoryListDisplay SelectedCategory
        {
            get { return selectedCategory; }
            set
            {
                selectedCategory = value;
                // Navigation is started but not awaited, so the page change begins before the
                // property change is raised.
                GoToLabelPage();
                OnPropertyChanged(nameof(SelectedCategory));
            }
        }

        public int CategoryID { get; set; }

        public ObservableCollection<CategoryListDisplay> CategoryList
        {
            get => _CategoryList;
            set => SetProperty(ref _CategoryList, value);
        }

        public int SelectedSort
        {
            get { return selectedSort; }

            set
            {
                selectedSort = value;
                OnPropertyChanged(nameof(SelectedSort));
                OnPropertyChanged(nameof(CategoryList));
                // The choice is kept and the list reloaded in the new order.
                Xamarin.Essentials.Preferences.Set("SortToggle", value);
                _ = LoadData();
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public override void Init(int categoryID)
        {
            CategoryID = categoryID;
            LoadData();
        }

        public override async Task InitAsync<T>(T arg)
        {
            await LoadData();
        }

        private async Task LoadData()
        {
            try
            {
                var data = await _cds.GetCategoriesAsync(CategoryID);
                // The summary entry's count is the sum of all item counts. For example, categories
                // holding 3 and 5 items give "All Categories" a count of 8.
                var total = data.Select(ic => ic.ItemCount).Sum();
                // On an empty result no list is published and IsBusy stays as it was.
                if (data.Any())
                {
                    CategoryListDisplay custom = new CategoryListDisplay
                    {
                        ItemCount = total,
                        CategoryId = 0,
                        Color = "FFFFFF",
                        Description = "All Categories",
                        ImgStr = "All"
                    };
                    if (SelectedSort == 1)
                    {
                        data.Reverse();
                    }

                    // The synthetic entry is inserted after any reversal, so it stays at index 0
                    // in both sort orders.
                    data.Insert(0, custom);
                    CategoryList = new ObservableCollection<CategoryListDisplay>(data);
                    IsBusy = false;
                }
            }
            catch (Exception)
            {
                IsBusy = false;
            }
        }

        public override async Task NavigatingFromAsync(string viewModelName)
        {
            if (typeof(WebServiceData).Name.Equals(viewModelName))
            {
                // Coming back from the WebServiceData view reloads the list for category 0.
                Init(0);
            }
        }

        private async Task BackToLabelPage()
        {
            AppSettings.NavArg = selectedCategory;
            await NavService.NavigateTo<LabelViewModel>().ConfigureAwait(false);
        }

        private async Task GoToLabelPage()
        {
            AppSettings.NavArg = selectedCategory;
            await NavService.NavigateTo<LabelViewModel, CategoryListDisplay>(selectedCategory).ConfigureAwait(false);
        }
    }
}
