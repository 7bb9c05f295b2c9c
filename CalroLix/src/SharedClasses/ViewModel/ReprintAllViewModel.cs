using CalroLix.DataSources;
using CalroLix.Interfaces;
using CalroLix.Model;
using CalroLix.Properties;
using CalroLix.ViewModel;
using SharedClasses.Model;
using SharedClasses.Utilities;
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
    /// <summary>
    /// Reprint All list view model class.
    /// </summary>
    /// <seealso cref="SharedClasses.ViewModel.BaseViewModel{SharedClasses.Model.CategoryListDisplay}" />
    public class ReprintAllViewModel : BaseViewModel<CategoryListDisplay>
    {
        private List<ReprintListDisplay> reprintLists;
        private ObservableCollection<ReprintListDisplay> _reprintList;
        private string showCategory;
        private bool _isEmptyView;

        private readonly IActivityIndicatorService indicatorService = DependencyService.Resolve<IActivityIndicatorService>();

        /// <summary>
        /// The last chosen description mode is read from preferences: 0 for primary, 1 for
        /// secondary.
        /// </summary>
        private int selectedDescription = Preferences.Get("DescriptionToggle", 0);

        /// <summary>
        /// Gets the description toggle.
        /// </summary>
        /// <value>
        /// The description toggle.
        /// </value>
        public List<string> DescriptionToggle { get; } = new List<string>
        {
            AppResources.primary_description,
            AppResources.secondary_description
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="ReprintAllViewModel"/> class.
        /// </summary>
        /// <param name="navService">The navigation service object.</param>
        public ReprintAllViewModel(INavService navService) : base(navService)
        {
            Title = AppResources.main_reprint;
            IsBackButtonVisible = true;
            ShowCategory = AppResources.all_categories;
            PrintPreviewCommand = new Command(async (obj) => await PrintPreview(obj).ConfigureAwait(false));
            HideOrShowRowCommand = new Command<object>((obj) => HideOrShowRow(obj));
            ShowCategories = new Command(async (obj) => await CategoryPage(obj).ConfigureAwait(false));
            GetInstancesCommand = new Command(async (obj) => await InstanceListPage(obj).ConfigureAwait(false));
            AnimationDuration = 250;
            IsOpen = false;
        }

        /// <summary>
        /// Gets or sets the shown category description.
        /// </summary>
        /// <value>
        /// The shown category description.
        /// </value>
        public string ShowCategory
        {
            get
            {
                return showCategory;
            }

            set
            {
                SetProperty(ref showCategory, value);
            }
        }

        /// <summary>
        /// Gets or sets the search command binding property.
        /// </summary>
        public ICommand SearchBarTextChanged { get; set; }

        /// <summary>
        /// Gets or sets the reprint list.
        /// </summary>
        /// <value>
        /// The reprint list.
        /// </value>
        public ObservableCollection<ReprintListDisplay> ReprintList
        {
            get
            {
                return _reprintList;
            }

            set
            {
                _reprintList = value;
                OnPropertyChanged("ReprintList");
            }
        }

        /// <summary>
        /// Gets or sets the category identifier.
        /// </summary>
        /// <value>
        /// The category identifier.
        /// </value>
        public int CategoryId { get; set; }

        /// <summary>
        /// Gets or sets the instance list.
        /// </summary>
        public List<InstanceListDisplay> InstanceList { get; set; }

        private string searchTerm { get; set; }

        /// <summary>
        /// Gets or sets the search term.
        /// </summary>
        /// <value>The search term.</value>
        public string SearchTerm
        {
            get { return searchTerm; }
            set
            {
                searchTerm = value;
                Search(value);
                OnPropertyChanged("SearchTerm");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is open.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is open; otherwise, <c>false</c>.
        /// </value>
        public bool IsOpen { get; set; }

        /// <summary>
        /// Gets or sets the selected description.
        /// </summary>
        /// <value>
        /// The selected description.
        /// </value>
        public int SelectedDescription
        {
            get { return selectedDescription; }
            set
            {
                // Negative indexes are ignored, which covers a picker reporting no selection as
                // -1. Re-selecting the same index does nothing, so names are not swapped and the
                // preference is not rewritten.
                if (value >= 0 && selectedDescription != value)
                {
                    SetProperty(ref selectedDescription, value);
                    // This swap has to run before the preference is saved and after the field
                    // changes, because ChangeDisplayName reads SelectedDescription.
                    ChangeDisplayName();
                    Preferences.Set("DescriptionToggle", value);
                }
            }
        }

        private CategoryListDisplay cld { get; set; }

        /// <summary>
        /// Gets or sets the duration of the animation.
        /// </summary>
        /// <value>
        /// The duration of the animation.
        /// </value>
        public uint AnimationDuration { get; set; }

        /// <summary>
        /// Gets or sets the print preview command.
        /// </summary>
        /// <value>
        /// The print preview command.
        /// </value>
        public ICommand PrintPreviewCommand { get; set; }

        /// <summary>
        /// Gets or sets the hide or show row command.
        /// </summary>
        public ICommand HideOrShowRowCommand { get; set; }

        /// <summary>
        /// Gets or sets the show categories.
        /// </summary>
        public ICommand ShowCategories { get; set; }

        /// <summary>
        /// Gets or sets the get instances.
        /// </summary>
        public ICommand GetInstancesCommand { get; set; }

        /// <summary>
        /// Gets or sets the print preview.
        /// </summary>
        public bool IsPrintPreviewClick { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is empty view.
        /// </summary>
        public bool IsEmptyView
        {
            get { return _isEmptyView; }
            set
            {
                SetProperty(ref _isEmptyView, value);
            }
        }

        /// <summary>
        /// Initializes the asynchronous.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="arg">The argument.</param>
        /// <returns></returns>
        public override async Task InitAsync<T>(T arg)
        {
            try
            {
                CategoryListDisplay category = AppSettings.SelectedCategory;

                // Returning from print preview or the category picker keeps the list already
                // loaded, so any swapped names and the current filter survive. Any other entry
                // reloads from the data source with the current description mode.
                if (!IsPrintPreviewClick)
                {
                    reprintLists = ReprintDataSource.GetReprintItems(0, this.selectedDescription);
                }

                // The list is rebuilt on a normal entry, or when the category picker returned a
                // different, non-null category. Returning with the same category leaves the list
                // untouched.
                if (!IsPrintPreviewClick || (category != cld && category != null))
                {
                    cld = category;
                    ShowCategory = cld?.Description ?? AppResources.all_categories;
                    // Category id 0 and no category both mean that all categories are shown.
                    if (category?.CategoryId == 0)
                    {
                        BuildReprintList(reprintLists);
                    }
                    else if (category == null)
                    {
                        BuildReprintList(reprintLists);
                    }
                    else
                    {
                        BuildReprintList(reprintLists.Where(c => c.CategoryId == category.CategoryId).ToList());
                    }
                }

                indicatorService.HideIndicatorPage();
                // ReprintList must already be built here. If it is null, Any throws and the
                // exception handler hides the empty view update and skips resetting
                // IsPrintPreviewClick.
                IsEmptyView = !ReprintList.Any();

                // This is cleared after each init, so the next entry reloads unless a command sets
                // it again before navigating away.
                IsPrintPreviewClick = false;
            }
            catch (Exception)
            {
                // skip this exception.
            }
        }

        private async Task CategoryPage(object obj)
        {
            // The flag makes the next InitAsync keep the loaded list and only refilter if the
            // category changes.
            IsPrintPreviewClick = true;
            await NavService.NavigateTo<CategoryReprintViewModel, int>(0).ConfigureAwait(false);
        }

        private async Task InstanceListPage(object obj)
        {
            var reprintItem = obj as ReprintListDisplay;

            if (reprintItem != null)
            {
                // A group with a single label goes straight to the reprint preview. Larger groups
                // open the instance list first.
                if (reprintItem.ItemCount == 1)
                {
                    AppSettings.NavArg = reprintItem.RowId;
                    await NavService.NavigateTo<ReprintViewModel, int>(reprintItem.RowId).ConfigureAwait(false);
                }
                else
                {
                    AppSettings.NavArg = reprintItem;
                    await NavService.NavigateTo<ReprintInstanceViewModel, ReprintListDisplay>(reprintItem).ConfigureAwait(false);
                }
            }
        }

        private async Task PrintPreview(object obj)
        {
            int rowId = (int)obj;
            // The flag is set before navigating, so coming back from the preview does not reload
            // the list.
            IsPrintPreviewClick = true;

            if (await PrinterSetupDataSource.GetActivePrinterSetupAsync() != null)
            {
                AppSettings.NavArg = rowId;
                // The row id travels through AppSettings.NavArg. The navigation argument itself is
                // 0.
                await NavService.NavigateTo<ReprintViewModel, int>(0).ConfigureAwait(false);
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Alert", AppResources.no_printers_found, "Ok").ConfigureAwait(false);
            }
        }

        private void Search(string pValue)
        {
            // Filtering runs on a background thread. ReprintList is replaced from that thread, and
            // overlapping searches can finish in any order.
            Task.Run(() =>
            {
                try
                {
                    // A cleared search restores the full list, limited to the chosen category when
                    // its id is above 0.
                    if (string.IsNullOrWhiteSpace(pValue))
                    {
                        if (cld == null || cld.CategoryId <= 0)
                        {
                            BuildReprintList(reprintLists);
                        }
                        else
                        {
                            BuildReprintList(reprintLists.Where(r => r.CategoryId == cld?.CategoryId).ToList());
                        }
                    }
                    else if (pValue.Length >= 3)
                    {
                        if (cld == null || cld.CategoryId <= 0)
                        {
                            BuildReprintList(reprintLists.Where(r => r.PrimaryDescription.Contains(pValue, StringComparison.InvariantCultureIgnoreCase)).ToList());
                        }
                        else
                        {
                            BuildReprintList(reprintLists.Where(r => r.PrimaryDescription.Contains(pValue, StringComparison.InvariantCultureIgnoreCase) && r.CategoryId == cld?.CategoryId).ToList());
                        }
                    }
                }
                catch (Exception)
                {
                    // Do_Nothing.
                }
            });
        }

        /// <summary>
        /// Hide or show row.
        /// </summary>
        /// <param name="obj">The object.</param>
        public void HideOrShowRow(object obj)
        {
            // This only raises a change notification for the same collection so the view
            // re-evaluates its rows. The data is not changed.
            OnPropertyChanged("ReprintList");
        }

        /// <summary>
        /// Clear memory on back navigation.
        /// </summary>
        /// <typeparam name="T">The type of argument.</typeparam>
        /// <param name="arg">The argument.</param>
        /// <returns>
        /// Returns a async task.
        /// </returns>
        public override async Task ClearDataOnBack<T>(T arg)
        {
            // Clearing the category means the next entry shows all categories.
            cld = null;
        }

        private void BuildReprintList(List<ReprintListDisplay> listDisplays)
        {
            // A new collection is assigned every time, so the setter notifies the binding. A null
            // input gives an empty list.
            ReprintList = listDisplays == null ? new ObservableCollection<ReprintListDisplay>() : new ObservableCollection<ReprintListDisplay>(listDisplays);
        }

        private void ChangeDisplayName()
        {
            try
            {
                if (reprintLists != null)
                {
                    // The list is read again, since an earlier switch to secondary names overwrote
                    // the primary names in place.
                    reprintLists = ReprintDataSource.GetReprintItems(0, SelectedDescription);
                    foreach (var reprint in reprintLists)
                    {
                        // The secondary name overwrites PrimaryDescription in place, falling back
                        // when it is blank. Choosing 0 keeps the primary name.
                        reprint.PrimaryDescription = SelectedDescription == 0 ? reprint.PrimaryDescription : string.IsNullOrWhiteSpace(reprint.SecondaryDescription)
                                                          ? reprint.PrimaryDescription : reprint.SecondaryDescription;
                    }

                    // The list is re-sorted by the displayed name, keeping the category filter and
                    // any search of three or more characters.
                    reprintLists = reprintLists.OrderBy(n => n.PrimaryDescription).ToList();
                    Search(searchTerm?.Length < 3 ? null : searchTerm);
                }
            }
            catch (Exception)
            {
                // Skip this exception.
            }
        }
    }
}
