/*
 * Builds the batch list for the batches page and opens a batch's detail view. LoadBatchData and
 * ReloadData fetch all batches, order them by name and attach each batch's food items, counts and
 * label total. Only batches with at least one food item are kept in BatchList. SelectedSort
 * re-sorts that list by name, ascending or descending, by replacing the collection. LoadBatchData
 * keeps the current list unless it is empty or BatchPage is flagged in
 * AppSettings.PagesForDataRefresh, and it runs one rebuild at a time through a semaphore. Tapping
 * a batch shows a progress page, publishes its items through batchDetailsEventHandler and
 * navigates to BatchDetailViewModel.
 */
using Microsoft.AppCenter.Crashes;
using CalroLix.DataSources;
using CalroLix.Interfaces;
using CalroLix.Pages;
using CalroLix.Properties;
using SharedClasses.UIModel;
using SharedClasses.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SharedClasses.ViewModel
{
    public class BatchViewModel : BaseViewModel
    {
        #region - Private resource, field -

        private readonly IActivityIndicatorService indicatorService = DependencyService.Resolve<IActivityIndicatorService>();

        private readonly Lazy<BatchDataSource> _batchData;
        private readonly Lazy<BatchItemDataSource> _batchItemData;
        private ObservableCollection<UIBatch> _batchList;
        private int _selectedSort;
        private readonly ContentPage _indiPage;

        private int skipItemCnt = 0;

        private List<UIBatch> items = new List<UIBatch>();
        /// <summary>
        /// With an initial count of 1, only one LoadBatchData rebuild holds it at a time.
        /// ReloadData does not take it.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(initialCount: 1, maxCount: 2);
        #endregion

        #region - Public Member -
        /// <summary>
        /// Static, so subscribers receive food items from every instance. It is raised from a
        /// thread pool task, so handlers run off the UI thread.
        /// </summary>
        public static EventHandler<List<UIBatchFoodItemModel>> batchDetailsEventHandler;
        #endregion

        #region - Constructor -
        public BatchViewModel()
        {
            Title = AppResources.Batches_Text_Regular;
            IsBackButtonVisible = true;
            _batchData = new Lazy<BatchDataSource>();
            _batchItemData = new Lazy<BatchItemDataSource>();
            _indiPage = new ProgressIndicator { IsShow = true, DisplayText = "Loading..." };

            // Assigned once here, while the expression-bodied commands below build a new Command
            // on each read.
            RefreshDataCommand = new Command(async (obj) => await ReloadData(obj));
        }
        #endregion

        #region - ICommand / Public Properties -

        public List<string> SortBy
        {
            get
            {
                return new List<string>()
                {
                    "A to Z",
                    "Z to A"
                };
            }
        }

        public int SelectedSort
        {
            get
            {
                return _selectedSort;
            }
            set
            {
                SetProperty(ref _selectedSort, value);
                // Each assignment re-sorts at once, including the reset to 0 in LoadBatchData,
                // which runs against the previous list or skips a null one.
                SortBatchList();

            }
        }

        public ObservableCollection<UIBatch> BatchList
        {
            get { return _batchList; }
            set
            {
                SetProperty(ref _batchList, value);
            }
        }

        public Command BatchItemCommand => new Command<UIBatch>(async (UIBatch obj) => { await BatchItemCommandAction(obj).ConfigureAwait(false); });

        public Command LoadDataCommand => new Command(async (obj) => await LoadBatchData(obj));

        public Command ThresholdReachedCommand => new Command(ThresholdReachedAction);

        #endregion

        #region - Private Method -
        #region - Data Loading -
        private async Task LoadBatchData(object obj)
        {
            // A non-empty list is kept when BatchPage is not flagged for refresh. ZeroBatchList is
            // still raised so bound views re-evaluate.
            if (BatchList != null)
                if (BatchList.Any())
                    if (!AppSettings.PagesForDataRefresh.Any(l => l.Equals(typeof(BatchPage))))
                    {
                        OnPropertyChanged("ZeroBatchList");
                        return;
                    }

            // Clearing the flag makes later calls reuse the list once it has been filled.
            AppSettings.PagesForDataRefresh.Remove(typeof(BatchPage));

            await _semaphoreSlim.WaitAsync();

            try
            {
                SelectedSort = 0;
                skipItemCnt = 0;

                var batchTask = await _batchData.Value.GetBatchesAsync();
                // A null result leaves items null, so the foreach throws and the catch raises
                // ZeroBatchList.
                items = batchTask?.OrderBy(b => b.BatchName).ToList();

                // The collection is assigned before it is filled, so the view receives each added
                // batch. Batches are processed one at a time, each awaiting its own item query.
                BatchList = new ObservableCollection<UIBatch>();
                foreach (var bch in items)
                {
                    await ProcessFoodItemLabelCount(bch);
                    // A batch whose item query returned null keeps its earlier FoodItemCount.
                    if (bch.FoodItemCount > 0)
                    {
                        BatchList.Add(bch);
                    }
                }

                if (BatchList == null || !BatchList.Any())
                    OnPropertyChanged("ZeroBatchList");
            }
            catch (Exception)
            {
                OnPropertyChanged("ZeroBatchList");
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Same rebuild as LoadBatchData, but without the semaphore or the sort reset, so the list
        /// keeps the chosen order, and ZeroBatchList is always raised afterwards.
        /// </summary>
        private async Task ReloadData(object obj)
        {
            try
            {
                var batchTask = await _batchData.Value.GetBatchesAsync();
                items = batchTask?.OrderBy(b => b.BatchName).ToList();

                BatchList = new ObservableCollection<UIBatch>();
                foreach (var bch in items)
                {
                    await ProcessFoodItemLabelCount(bch);
                    if (bch.FoodItemCount > 0)
                    {
                        BatchList.Add(bch);
                    }
                }
                // Keeps the order the sort picker shows.
                SortBatchList();
            }
            catch (Exception)
            {
            }
            finally
            {
                OnPropertyChanged("ZeroBatchList");
            }
        }

        /// <summary>
        /// Fills the batch's cached counts. For example, items with Quantity 2 and 3 give
        /// FoodItemCount 2 and LabelCount 5. A null result leaves all three fields untouched.
        /// </summary>
        private async Task ProcessFoodItemLabelCount(UIBatch bch)
        {
            var bchFoodItems = await _batchItemData.Value.GetBatchFoodItemByBatchIDAsync(bch.BatchID);
            if (bchFoodItems != null)
            {
                bch.FoodItemCount = bchFoodItems.Count;
                bch.LabelCount = bchFoodItems.Sum(b => b.Quantity);
                bch.BatchFoodItems = bchFoodItems;
            }
        }

        #endregion

        #region - Action Sort -
        private void ThresholdReachedAction(object obj)
        {
        }

        private void SortBatchList()
        {
            // A null list or index -1 leaves the order as it is. Any index other than 0 or 1 also
            // changes nothing.
            if (BatchList == null || SelectedSort == -1)
                return;

            if (SelectedSort == 0)
            {
                // A new collection is built rather than reordering in place, so the BatchList
                // setter raises its change notification.
                BatchList = new ObservableCollection<UIBatch>(BatchList.OrderBy(b => b.BatchName));
            }
            else if (SelectedSort == 1)
            {
                BatchList = new ObservableCollection<UIBatch>(BatchList.OrderByDescending(b => b.BatchName));
            }

        }
        #endregion

        private async Task BatchItemCommandAction(UIBatch obj)
        {
            // Stamped before the count check, so taps on empty batches also update it.
            AppSettings.NavStartTime = DateTime.Now;

            if (obj.FoodItemCount <= 0)
                return;

            // The indicator is shown here but not hidden in this method.
            indicatorService.ShowIndicatorPage(_indiPage);

            AppSettings.NavArg = obj;

            // Fire-and-forget, so navigation can finish before handlers get the items. Cached
            // BatchFoodItems are used when present; otherwise they are queried again.
            _ = Task.Run(async () =>
            {
                batchDetailsEventHandler?.Invoke(obj, obj.BatchFoodItems == null ? await _batchItemData.Value.GetBatchFoodItemByBatchIDAsync(obj.BatchID) : obj.BatchFoodItems);
            });

            await NavService.NavigateTo<BatchDetailViewModel>().ConfigureAwait(false);
        }
        #endregion
    }
}
