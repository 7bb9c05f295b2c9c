/*
 * Drives the category picker used for reprinting. It loads the reprint categories for the category
 * id given in Init, applies the chosen sort and prepends an "All Categories" entry. When a
 * category is chosen it navigates to ReprintAllViewModel with that entry. Loading is started by
 * NavigatingFromAsync and by each change of SelectedSort and runs on a background task, so Init
 * must be called first to set CategoryID.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CalroLix.DataSources;
using CalroLix.Interfaces;
using CalroLix.Properties;
using SharedClasses.Model;
using SharedClasses.Utilities;
using Xamarin.Forms;

namespace SharedClasses.ViewModel
{
    class CategoryReprintViewModel : BaseViewModel<int>
    {
        /// <summary>
        /// SelectedSort is an index into this list: 0 keeps the order the data source returns, and
        /// 1 reverses it.
        /// </summary>
        public List<string> SortBy { get; set; } = new List<string> { "A to Z", "Z to A" };
        CategoryListDisplay selectedCategory;
        CategoryDataSource categoryDataSource;
        int selectedSort;

        public CategoryReprintViewModel(INavService navService) : base(navService)
        {
            BackToLabels = new Command<CategoryListDisplay>(async (obj) =>
            {
                // The selection is stored in AppSettings.SelectedCategory and, inside
                // GoToLabelPage, also in AppSettings.NavArg before navigating.
                AppSettings.SelectedCategory = obj;
                await GoToLabelPage(obj).ConfigureAwait(false);
            });

            Title = AppResources.select_category;
            IsBackButtonVisible = true;
        }

        /// <summary>
        /// Attached to Back to Label
        /// </summary>
        public ICommand BackToLabels { get; set; }

        /// <summary>
        /// Set after init method is called
        /// </summary>
        public int CategoryID { get; set; }

        /// <summary>
        /// Data for list
        /// </summary>
        ObservableCollection<CategoryListDisplay> _categoryList;
        public ObservableCollection<CategoryListDisplay> CategoryList
        {
            get { return _categoryList; }
            set
            {
                SetProperty(ref _categoryList, value);
            }
        }

        /// <summary>
        /// Updates sorting
        /// </summary>
        public int SelectedSort
        {
            get { return selectedSort; }
            set
            {
                // Reloads only when the value actually changes, so setting the same index twice
                // does not reload.
                if (selectedSort != value)
                {
                    selectedSort = value;
                    OnPropertyChanged();
                    LoadData();
                }
            }
        }

        /// <summary>
        /// Gives cat id from previous page.
        /// </summary>
        /// <param name="categoryID">Cat id</param>
        public override void Init(int categoryID)
        {
            CategoryID = categoryID;
        }

        public override async Task NavigatingFromAsync(string viewModelName)
        {
            LoadData();
        }

        void LoadData()
        {
            // Runs off the UI thread and is not awaited. Any exception is swallowed, leaving
            // CategoryList as it was.
            _ = Task.Run(() =>
            {
                try
                {
                    if (categoryDataSource is null)
                    {
                        // The data source is created once and reused on later loads.
                        categoryDataSource = new CategoryDataSource();
                    }

                    var copyCategory = categoryDataSource.GetReprintCategories(CategoryID);
                    // The All entry's count is the sum of the loaded counts; for example,
                    // categories with 3 and 5 items give 8.
                    int totalItemCount = copyCategory.Select(ic => ic.ItemCount).Sum();

                    if (copyCategory.Count > 0)
                    {
                        var allCategory = new CategoryListDisplay
                        {
                            ItemCount = totalItemCount,
                            CategoryId = 0,
                            Color = "FFFFFF",
                            Description = "All Categories",
                            ImgStr = "All",
                        };

                        if (SelectedSort == 1)
                        {
                            // Reversal happens before the All entry is inserted so that entry
                            // stays first in both sort orders. For example, [A, B] with sort 1
                            // becomes [All, B, A].
                            copyCategory.Reverse();
                        }

                        copyCategory.Insert(0, allCategory);
                        CategoryList = new ObservableCollection<CategoryListDisplay>(copyCategory);
                    }
                    else
                    {
                        // An empty result sets the list to null rather than to an empty
                        // collection.
                        CategoryList = null;
                    }
                }
                catch (Exception)
                {

                }
            });

        }

        /// <summary>
        /// Before Navigating away from page Cat id is stored in App Settings
        /// </summary>
        /// <param name="selectedCategory">selected category.</param>
        async Task GoToLabelPage(CategoryListDisplay selectedCategory)
        {
            // NavArg is set as well as passing the entry to NavigateTo, so the next page can read
            // it from either place.
            AppSettings.NavArg = selectedCategory;
            await NavService.NavigateTo<ReprintAllViewModel, CategoryListDisplay>(selectedCategory).ConfigureAwait(false);
        }
    }
}
