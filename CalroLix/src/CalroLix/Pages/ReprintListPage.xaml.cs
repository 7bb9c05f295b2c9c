/*
 * Hosts the reprint list: it binds a view model built with the navigation service, initializes it
 * with the shared navigation argument whenever the page appears, and calls its data-clearing
 * method on disappearing unless a print preview was opened.
 */
using CalroLix.Interfaces;
using SharedClasses.Utilities;
using SharedClasses.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalroLix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReprintListPage : ContentPage
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the ReprintListPage class.
        /// </summary>
        public ReprintListPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = new ReprintAllViewModel(DependencyService.Get<INavService>());
            // With a top safe area the row becomes 25 plus the inset (44 gives 69); otherwise the
            // row keeps its XAML height.
            navRow.Height = App.TopSafeArea > 0 ? (25 + App.TopSafeArea) : navRow.Height;
        }

        #endregion Constructor

        /// <summary>
        /// On Appearing the Page
        /// </summary>        
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (BindingContext is ReprintAllViewModel viewModel)
            {
                // Runs on every appearance, including returns from other pages, re-reading
                // AppSettings.NavArg each time.
                await viewModel.InitAsync(AppSettings.NavArg);
            }
        }

        protected async override void OnDisappearing()
        {
            base.OnDisappearing();
            // Leaving for a print preview skips the clear, so the list's data stays available.
            if (BindingContext is ReprintAllViewModel viewModel)
                if (!viewModel.IsPrintPreviewClick)
                    await viewModel.ClearDataOnBack(1);
        }
    }
}
