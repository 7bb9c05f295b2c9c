/*
 * Hosts the shared batch-detail view model and manages its lifetime across appearances. The
 * constructor binds the singleton instance and keeps it in vm, because OnDisappearing later sets
 * BindingContext to null. OnAppearing restores the context, rebinds the three pickers, subscribes
 * to change events, reloads data from AppSettings.NavArg when asked, keeps the screen awake and
 * hides the activity indicator. OnDisappearing undoes those steps and saves the printer settings,
 * and both change handlers hide the indicator once the list loads or comes back empty.
 */
using CalroLix.Interfaces;
using SharedClasses.Utilities;
using SharedClasses.ViewModel;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalroLix.LiteViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LiteBatchDetailView : ContentPage
    {
        /// <summary>
        /// Reset on every property change of the collection, so it is true only while an
        /// ItemsSource event is being handled.
        /// </summary>
        bool isItemSourceCompleted = false;
        private readonly IActivityIndicatorService indicatorService = DependencyService.Resolve<IActivityIndicatorService>();
        BatchDetailViewModel vm;
        #region Constructors

        public LiteBatchDetailView()
        {
            InitializeComponent();
            BindingContext = BatchDetailViewModel.Instance;
            if (vm == null)
            {
                vm = BindingContext as BatchDetailViewModel;
            }
        }

        #endregion
        #region Overrides
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // BindingContext is null only after an earlier OnDisappearing, so the first appearance
            // skips this block.
            if (BindingContext == null)
            {
                BindingContext = vm;
                // The pickers' own null contexts are cleared so they inherit the view model.
                templateName.ClearValue(BindingContextProperty);
                printerName.ClearValue(BindingContextProperty);
                Description.ClearValue(BindingContextProperty);
                templateName.SetBinding(Picker.SelectedItemProperty, "SelectedLabelTemplate");
                printerName.SetBinding(Picker.SelectedItemProperty, "SelectedPrinterSetup");
                Description.SetBinding(Picker.SelectedIndexProperty, "SelectedDescription");
            }

            // Removed again in OnDisappearing, so each visible period has one subscription per
            // event.
            labelsCollection.PropertyChanged += LabelsCollection_PropertyChanged;
            if (vm == null)
            {
                vm = BindingContext as BatchDetailViewModel;
            }

            vm.PropertyChanged += Vm_PropertyChanged;
            // Data is reloaded only when the view model's refreshBatchFood flag is set; otherwise
            // the items already loaded stay on screen.
            if (vm.refreshBatchFood)
            {
                await vm.InitAsync(AppSettings.NavArg);
            }

            DeviceDisplay.KeepScreenOn = true;
            AppSettings.NavEndTime = DateTime.Now;
            // The indicator is hidden on a thread-pool task that is not awaited, after the flags
            // above are set.
            Task.Run(async () =>
            {
                indicatorService.HideIndicatorPage();
                return;
            });
        }
        protected override void OnDisappearing()
        {
            try
            {
                labelsCollection.PropertyChanged -= LabelsCollection_PropertyChanged;
                // vm itself is kept, so the next OnAppearing can restore it after BindingContext
                // is cleared below.
                vm.PropertyChanged -= Vm_PropertyChanged;
                if (Device.RuntimePlatform == Device.iOS)
                {
                    DependencyService.Resolve<ICloseEAAccessorySession>()?.CloseSession();
                }
                DeviceDisplay.KeepScreenOn = false;
                if (vm != null)
                {
                    // Runs before the bindings are removed, while the view model still holds the
                    // current picker selections.
                    vm.SavePrinterCommand.Execute(null);
                }

                templateName.RemoveBinding(Picker.SelectedItemProperty);
                printerName.RemoveBinding(Picker.SelectedItemProperty);
                Description.RemoveBinding(Picker.SelectedIndexProperty);
                templateName.BindingContext = null;
                printerName.BindingContext = null;
                Description.BindingContext = null;
                // This null is what makes OnAppearing's check rebuild the picker bindings.
                BindingContext = null;
            }
            catch (Exception ) { }
            // Called even when teardown throws, since the catch above discards the exception.
            base.OnDisappearing();
        }

        #endregion
        #region Private Methods
        void Vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (indicatorService != null)
            {
                if (e.PropertyName.Equals("ZeroBatchFoodItemList", StringComparison.CurrentCultureIgnoreCase))
                {
                    indicatorService.HideIndicatorPage();
                }
            }
        }
        void LabelsCollection_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only ItemsSource changes hide the indicator; any other property clears the flag.
            if (e.PropertyName.Equals("ItemsSource", StringComparison.CurrentCultureIgnoreCase))
            {
                isItemSourceCompleted = true;
            }
            else isItemSourceCompleted = false;
            if(isItemSourceCompleted)
            {
                indicatorService.HideIndicatorPage();
            }
        }
        #endregion
    }
}
