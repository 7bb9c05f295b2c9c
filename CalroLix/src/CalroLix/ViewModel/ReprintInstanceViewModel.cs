/*
 * Shows the stored instances of one reprint item and opens a print preview for a chosen instance.
 * InitAsync takes the item from its argument, or from the item remembered on the previous call,
 * then fills InstanceList on a background task. PrintPreview navigates to ReprintViewModel only
 * when an active printer setup exists, and otherwise shows an alert.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using CalroLix.DataSources;
using CalroLix.Interfaces;
using CalroLix.Model;
using SharedClasses.Utilities;
using SharedClasses.ViewModel;
using Xamarin.Forms;
using CalroLix.Properties;
using CalroLix.Pages;

namespace CalroLix.ViewModel
{
    public class ReprintInstanceViewModel : BaseViewModel<object>
    {
        /// <summary>
        /// Holds the item from the most recent InitAsync call that carried a ReprintListDisplay, so
        /// a later call with any other argument reloads the same item.
        /// </summary>
        private ReprintListDisplay _reprintListDisplayLast;
        private string itemDescription;
        private ObservableCollection<InstanceListDisplay> instanceList;

        public ICommand PrintPreviewCommand { get; set; }

        public bool IsPrintPreviewClick { get; set; }

        public string ItemDescription
        {
            get => itemDescription;
            set => SetProperty(ref itemDescription, value);
        }

        public ObservableCollection<InstanceListDisplay> InstanceList
        {
            get => instanceList;
            set => SetProperty(ref instanceList, value);
        }

        public ReprintInstanceViewModel(INavService navService) : base(navService)
        {
            Title = AppResources.main_reprint;
            IsBackButtonVisible = true;
            PrintPreviewCommand = new Command(async (obj) => await PrintPreview(obj));
        }

        public override async Task InitAsync<T>(T arg)
        {
            // The first call must carry a ReprintListDisplay, because until then the remembered
            // item is still null.
            var itemInfo = arg as ReprintListDisplay;
            if (itemInfo != null) 
            {
                _reprintListDisplayLast = itemInfo;
            } 
            else
            {
                itemInfo = _reprintListDisplayLast;
            }

            // This task is not awaited, so ItemDescription is set and InitAsync returns while the
            // instance query may still be running; the list then arrives through the InstanceList
            // change notification.
            _ = Task.Run(() => { InstanceList = new ObservableCollection<InstanceListDisplay>(ReprintDataSource.GetReprintInstances(itemInfo.FoodItemId)); });
            ItemDescription = itemInfo.PrimaryDescription;
        }

        async private Task PrintPreview(object obj)
        {
            // The flag stays true after this call, whether or not navigation happens.
            IsPrintPreviewClick = true;
            var selectedPrinterSetup = await PrinterSetupDataSource.GetActivePrinterSetupAsync(); 
            if (selectedPrinterSetup != null)
            {
                AppSettings.NavArg = obj;
                // The command parameter must be a boxed int, because the (int) cast here unboxes
                // it, and any other type throws InvalidCastException.
                await NavService.NavigateTo<SharedClasses.ViewModel.ReprintViewModel, int>((int)obj).ConfigureAwait(false);
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Alert", AppResources.no_printers_found, "Ok").ConfigureAwait(false);
            }
        }
    }
}
