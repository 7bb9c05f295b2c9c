/*
 * Runs a full-screen reprint page backed by a ReprintAllViewModel that is created with the
 * registered navigation service. Each time the page appears it initializes the view model from
 * AppSettings.NavArg, and each time it disappears it clears that data unless IsPrintPreviewClick
 * is set.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using CalroLix.Interfaces;
using SharedClasses.ViewModel;
using SharedClasses.Utilities;

namespace CalroLix.LiteViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LiteReprintView : ContentPage
    {
        public LiteReprintView()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = new ReprintAllViewModel(DependencyService.Get<INavService>());
            // With a top safe area of 44, the row becomes 69; with zero, the row keeps its XAML
            // height.
            navRow.Height = App.TopSafeArea > 0 ? (GridLength)(25 + App.TopSafeArea) : navRow.Height;

        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Skips initialization when the binding context is not a ReprintAllViewModel.
            if (BindingContext as ReprintAllViewModel is var vm && vm != null)
            {
                await vm.InitAsync<Object>(AppSettings.NavArg);
            }
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            // When IsPrintPreviewClick is set, leaving the page keeps the view model's data.
            if (BindingContext as ReprintAllViewModel is var vm && vm != null && !vm.IsPrintPreviewClick)
            {
                await vm.ClearDataOnBack<int>(1);
            }
        }

    }

    
}
