/*
 * Runs a Xamarin.Forms page around the shared BatchDetailViewModel instance. OnAppearing restores
 * the binding context and picker bindings if they were cleared, subscribes to collection,
 * view-model and display events, reloads data when the view model asks for it, and keeps the
 * screen on. OnDisappearing undoes those subscriptions, runs SavePrinterCommand and clears every
 * binding, so the next appearance must rebind. The activity indicator is hidden after appearing,
 * when ItemsSource changes, or when the view model raises ZeroBatchFoodItemList.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalroLix.Interfaces;
using SharedClasses.ViewModel;
using SharedClasses.Utilities;

namespace CalroLix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BatchDetailPage : ContentPage
    {
        private bool isItemSourceCompleted;
        private BatchDetailViewModel vm;
        private int wid;
        readonly IActivityIndicatorService indicatorService = DependencyService.Resolve<IActivityIndicatorService>();

        public BatchDetailPage()
        {
            InitializeComponent();
            this.BindingContext = vm = BatchDetailViewModel.Instance;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // BindingContext is null only after OnDisappearing cleared it and removed the picker
            // bindings, so both are restored here.
            if (BindingContext == null)
            {
                BindingContext = vm;
                templateName.SetBinding(Picker.SelectedItemProperty, "SelectedLabelTemplate");
                printerName.SetBinding(Picker.SelectedItemProperty, "SelectedPrinterSetup");
                Description.SetBinding(Picker.SelectedIndexProperty, "SelectedDescription");
            }
            labelsCollection.PropertyChanged += LabelsCollection_PropertyChanged;
            vm.PropertyChanged += Vm_PropertyChanged;
            DeviceDisplay.MainDisplayInfoChanged += DeviceDisplay_MainDisplayInfoChanged;
            if (vm == null)
            {
                vm = this.BindingContext as BatchDetailViewModel;
            }
            // When refreshBatchFood is false, the data already in the view model is kept.
            if (vm.refreshBatchFood)
            {
                await vm.InitAsync(AppSettings.NavArg);                
            }

            DeviceDisplay.KeepScreenOn = true;
            // This task is not awaited, so OnAppearing finishes without waiting for the indicator
            // to hide.
            Task.Run(async () =>
            {
              
                indicatorService?.HideIndicatorPage();
            });

        }

        protected override void OnDisappearing()
        {
            // Any exception during teardown is swallowed, so base.OnDisappearing still runs.
            try
            {
                // These three unsubscriptions mirror the subscriptions in OnAppearing, so handlers
                // do not pile up over repeated appearances.
                labelsCollection.PropertyChanged -= LabelsCollection_PropertyChanged;
                vm.PropertyChanged -= Vm_PropertyChanged;
                DeviceDisplay.MainDisplayInfoChanged -= DeviceDisplay_MainDisplayInfoChanged;
                if (Device.RuntimePlatform == "iOS")
                {
                    DependencyService.Resolve<ICloseEAAccessorySession>()?.CloseSession();
                }
                DeviceDisplay.KeepScreenOn = false;
                // This runs before the bindings are cleared below.
                vm?.SavePrinterCommand.Execute(null);
                templateName.RemoveBinding(Picker.SelectedItemProperty);
                printerName.RemoveBinding(Picker.SelectedItemProperty);
                Description.RemoveBinding(Picker.SelectedIndexProperty);
                templateName.BindingContext = null;
                printerName.BindingContext = null;
                Description.BindingContext = null;
                this.BindingContext = null;
            }
            catch (Exception)
            {
            }
            base.OnDisappearing();
        }

        private void Vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (indicatorService != null && e.PropertyName.Equals("ZeroBatchFoodItemList", StringComparison.CurrentCultureIgnoreCase))
            {
                indicatorService.HideIndicatorPage();
            }
        }

        private void LabelsCollection_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The flag is true only for an ItemsSource change; any other property change resets it
            // to false.
            isItemSourceCompleted = e.PropertyName.Equals("ItemsSource", StringComparison.CurrentCultureIgnoreCase);
            if (isItemSourceCompleted)
            {
                indicatorService.HideIndicatorPage();
            }
        }

        private void DeviceDisplay_MainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            // Landscape takes the longer screen side and portrait the shorter one. On an 800x1280
            // screen in landscape, wid is 1280, so the prompt width is 615 on a phone (1280/2 −
            // 25) and 610 on a tablet.
            wid = e.DisplayInfo.Orientation == DisplayOrientation.Landscape ? Math.Max(App.ScreenHeight, App.ScreenWidth)
                : Math.Min(App.ScreenHeight, App.ScreenWidth);
            vm.PromptFieldWidth = wid / 2 - (Device.Idiom == TargetIdiom.Tablet ? 30 : 25);
        }
    }
}
