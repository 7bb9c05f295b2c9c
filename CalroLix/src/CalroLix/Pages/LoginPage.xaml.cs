/*
 * Login screen code-behind: it builds its own view model with the navigation service and hides the
 * navigation bar. While the page is shown, it hooks the view model's messaging and
 * validation-error events, and it unhooks them when the page goes away. A validation error on the
 * user name or password tints that entry light coral, and clearing the error restores white.
 */
using CalroLix.Interfaces;
using SharedClasses.ViewModel;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalroLix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        LoginPageViewModel ViewModel;
        public LoginPage()
        {
            InitializeComponent();

            // Subscribed before BindingContext is assigned, so the assignment below fires this
            // handler once and attaches the error handler.
            BindingContextChanged += LoginPage_BindingContextChanged;

            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = ViewModel = new LoginPageViewModel(DependencyService.Get<INavService>());
            
        }

        public string Date
        {
            // Invariant culture keeps this a four-digit year regardless of the device's calendar
            // settings.
            get { return DateTime.UtcNow.ToString("yyyy", CultureInfo.InvariantCulture); }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Hooks ReceivedMessage only when SendMessage has no handler; OnDisappearing nulls
            // SendMessage so this check passes on the next appearance.
            if (ViewModel.messaging != null && ViewModel.messaging.SendMessage == null)
            {
                ViewModel.messaging.SendMessage += ViewModel.ReceivedMessage;

            }
            // OnDisappearing unhooks the error handler; it is hooked again here, once.
            ViewModel.ErrorsChanged -= ViewModel_ErrorsChanged;
            ViewModel.ErrorsChanged += ViewModel_ErrorsChanged;


            var showAlert = DependencyService.Get<IShowAlertService>();
            await showAlert?.CloseAlert();
        }

        protected override void OnDisappearing()
        {
            BindingContextChanged -= LoginPage_BindingContextChanged;
            ViewModel.ErrorsChanged -= ViewModel_ErrorsChanged;

            if (ViewModel.messaging != null)
            {
                ViewModel.messaging.SendMessage -= ViewModel.ReceivedMessage;
                ViewModel.messaging.SendMessage = null;
            }


            base.OnDisappearing();
        }

        private void LoginPage_BindingContextChanged(object sender, EventArgs e)
        {
            ViewModel.ErrorsChanged += ViewModel_ErrorsChanged;
        }

        private void ViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {

            // Only a List<string> result counts, so null or any other collection type leaves
            // hasError false.
            var errors = ViewModel.GetErrors(e.PropertyName) as System.Collections.Generic.List<string>;
            bool hasError = errors?.Any() == true;

            switch (e.PropertyName)
            {
                case nameof(ViewModel.UserName):
                    UserNameField.BackgroundColor = hasError ? Color.LightCoral : Color.FromHex("#FFFFFF");
                    break;

                case nameof(ViewModel.Password):
                    PasswordField.BackgroundColor = hasError ? Color.LightCoral : Color.FromHex("#FFFFFF");
                    break;
            }
        }

    }
}
