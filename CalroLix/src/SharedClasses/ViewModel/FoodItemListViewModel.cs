/*
 * Loads food item lists from FoodItemListDataSource into a bindable collection and saves a row's
 * active flag when its toggle changes. The constructor sets page state, wires ToggleCommand to
 * ToggledRow and runs the refresh command at once, so the list is filled before binding.
 * ToggledRow works on a background task, compares the row with a fresh read of the source, and
 * only then updates and marks pages for refresh.
 */
using CalroLix.DataSources;
using CalroLix.Properties;

using SharedClasses.Model;
using SharedClasses.Utilities;

using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;

namespace SharedClasses.ViewModel
{
    public class FoodItemListViewModel: BaseViewModel
    {

        #region - variables
        private ObservableCollection<FoodItemList> foodItemListData;

        private bool isToggled;
        #endregion

        #region - properties
        /// <summary>
        /// Each read builds a new Command bound to LoadData; nothing is cached.
        /// </summary>
        public Command RefreshDataCommand
        {
            get
            {
                return new Command(LoadData);
            }
        }

        private void LoadData(object obj)
        {
            // Replacing the whole collection raises one FoodItemListData change instead of
            // per-item notifications.
            FoodItemListData = new ObservableCollection<FoodItemList>(FoodItemListDataSource.GetFoodItemList());
        }

        public FoodItemListViewModel()
        {
            Title = AppResources.settings_3;
            IsBackButtonVisible = true;

            SettingsSelectedColor = "#FFFFFF";

            ToggleCommand = new Command<object>(ToggledRow);
            RefreshDataCommand.Execute(null);
        }

        public ObservableCollection<FoodItemList> FoodItemListData
        {
            get
            {
                return foodItemListData;
            }
            set
            {
                foodItemListData = value;
                OnPropertyChanged("FoodItemListData");
            }
        }

        public bool IsToggled
        {
            get => isToggled;
            set
            {
                isToggled = value;
                OnPropertyChanged("IsToggled");
            }
        }

        public ICommand ToggleCommand { get; set; }

        #endregion
        public override void Init()
        {
            base.Init();
        }


        private void ToggledRow(object obj)
        {
            FoodItemList fil = (FoodItemList)obj;
            // Runs on a thread-pool task, so the command returns before any write; a null row does
            // nothing.
            Task.Run(() =>
            {
                if (fil != null)
                {
                    // Writes only when the stored IsActive differs from the row's, so toggling
                    // back to the stored value writes nothing and triggers no page refresh.
                    if (FoodItemListDataSource.GetFoodItemList().Any(data => data.FoodItemListId == fil.FoodItemListId && data.IsActive != fil.IsActive))
                    {
                        FoodItemListDataSource.UpdateFoodItemList(fil);
                        Extensions.AddPagesToRefresh(AppSettings.PagesForDataRefresh);
                    }
                    
                }
            });

        }

    }
}
