#nullable enable
using System;
using CalroLix.Interfaces;
using SharedClasses.Utilities;
using Xamarin.Forms;

namespace CalroLix.Pages
{
    /// <summary>
    /// A page that reprints a label: the user sets the label count, picks a printer and sees a print preview.
    /// </summary>
    public partial class ReprintPage : ContentPage
    {
        /// <summary>
        /// Initializes a new instance of the ReprintPage class.
        /// </summary>
        public ReprintPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = new SharedClasses.ViewModel.ReprintViewModel(DependencyService.Get<INavService>());

            // Tablets show the localized print text, phones an empty string, so only long tablet
            // captions shrink to 24.
            if (PrintButton.Text.Length >= 10)
            {
                PrintButton.FontSize = 24;
            }
            
            // On devices with a top safe-area inset the header is sized to 25 plus the inset, so
            // the icons clear the notch; otherwise the XAML height of 55 stays.
            blueTitleView.HeightRequest = App.TopSafeArea > 0 ? 25 + App.TopSafeArea : blueTitleView.HeightRequest;
        }

        /// <summary>
        /// Called when the page is about to appear.
        /// </summary>
        protected override async void OnAppearing()
        {
            var vm = BindingContext as SharedClasses.ViewModel.ReprintViewModel;
            
            // The view model is initialised before base.OnAppearing, using the navigation argument
            // stored in AppSettings.
            if (vm != null) await vm.InitAsync(AppSettings.NavArg);
            
            base.OnAppearing();
        }
    }
}
