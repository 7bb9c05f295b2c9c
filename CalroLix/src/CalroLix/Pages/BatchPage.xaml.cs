/*
 * Shows the batch list page and hides a shared activity indicator once its data arrives. The view
 * model loads on each appearance, and the indicator is hidden when the collection view's
 * ItemsSource changes or when the view model reports ZeroBatchList. Handlers are attached in
 * OnAppearing and detached in OnDisappearing, so repeated visits don't stack subscriptions.
 */
using CalroLix.Interfaces;
using SharedClasses.ViewModel;
using System;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalroLix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BatchPage : BasePageBlueTheme
    {
        private bool isItemSourceCompleted = false;
        private readonly BatchViewModel vm;
        private readonly IActivityIndicatorService indicatorService = DependencyService.Resolve<IActivityIndicatorService>();

        public BatchPage()
        {
            InitializeComponent();
            // The XAML must set BindingContext to a BatchViewModel, because the handlers below use
            // vm without a null check.
            vm = BindingContext as BatchViewModel;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            batchsCollection.PropertyChanged += BatchsCollection_PropertyChanged;
            vm.PropertyChanged += Vm_PropertyChanged;
            DeviceDisplay.KeepScreenOn = false;
            // Loading starts only after both handlers are attached, so an ItemsSource or
            // ZeroBatchList change raised during the load is seen.
            vm.LoadDataCommand.Execute(null);
        }

        protected override void OnDisappearing()
        {
            batchsCollection.PropertyChanged -= BatchsCollection_PropertyChanged;
            vm.PropertyChanged -= Vm_PropertyChanged;
            base.OnDisappearing();
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the ZeroBatchList change hides the indicator; other view-model property changes
            // are ignored.
            if (indicatorService != null && e.PropertyName.Equals("ZeroBatchList", StringComparison.CurrentCultureIgnoreCase))
            {
                indicatorService.HideIndicatorPage();
            }
        }

        private void BatchsCollection_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            isItemSourceCompleted = e.PropertyName.Equals("ItemsSource", StringComparison.CurrentCultureIgnoreCase);
            if (isItemSourceCompleted)
            {
                indicatorService.HideIndicatorPage();
            }
        }
    }
}
