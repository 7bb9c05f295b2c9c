/*
 * Code-behind for a page with no navigation bar that starts a web-service data run each time it
 * appears. The constructor creates a WebServiceData view model and binds it, and OnAppearing
 * awaits that model's ManageWebServiceDataAsync with the current user session.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SharedClasses.ViewModel;
using SharedClasses.Utilities;

namespace CalroLix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncPage : ContentPage
    {
        public bool IsPlaying { get; set; }
        WebServiceData vm;
        public SyncPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = vm = new WebServiceData();
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Any exception from the run is swallowed here, so the page stays shown with no error
            // raised.
            try
            {
                if (vm != null)
                {
                    await vm.ManageWebServiceDataAsync(AppSettings.UserSession);
                }
            }
            catch
            {
            }
        }
    }
}
