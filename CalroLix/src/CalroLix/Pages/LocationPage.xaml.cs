/*
 * Hides the navigation bar, binds a LocationPageViewModel built with the navigation service, runs
 * its Init whenever the page appears, and tints the location field light coral while
 * LocationEntryText has validation errors.
 */
using CalroLix.Interfaces;
using SharedClasses.ViewModel;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;

namespace CalroLix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationPage : ContentPage
    {
        LocationPageViewModel ViewModel => BindingContext as LocationPageViewModel;
        public LocationPage()
        {
            InitializeComponent();           
            NavigationPage.SetHasNavigationBar(this, false);
            // Subscribed before BindingContext is assigned so the next line's view model triggers
            // the handler and gets its ErrorsChanged hooked.
            BindingContextChanged += LocationPage_BindingContextChanged;
            BindingContext = new LocationPageViewModel(DependencyService.Get<INavService>());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, not only the first.
            ViewModel?.Init();
        }
        void LocationPage_BindingContextChanged(object sender, EventArgs e)
        {
            this.ViewModel.ErrorsChanged += ViewModel_ErrorsChanged;
        }
        //Changes background color when errors occur in ViewModel
        void ViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            // A result that is not a List<String> casts to null and counts as no errors.
            var errors = ViewModel.GetErrors(e.PropertyName) as System.Collections.Generic.List<String>;
            bool hasErrors = errors != null && errors.Any();

            if (e.PropertyName == "LocationEntryText")
            {
                this.LocationField.BackgroundColor = (hasErrors) ? Color.LightCoral : Color.FromHex("#E9F0F4");
            }
        }
    }
}
