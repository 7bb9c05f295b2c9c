/*
 * Xamarin.Forms page that hides its navigation bar and binds to a freshly created
 * ResetPrinterExecuteViewModel; appearing only runs the base handler.
 */
using Microsoft.Extensions.DependencyInjection;
using CalroLix.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalroLix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPrinterExecutePage : BasePageBlueTheme
    {
        public ResetPrinterExecutePage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // Set after InitializeComponent, so the XAML bindings pick up this view model.
            BindingContext = new ResetPrinterExecuteViewModel();
        }


        protected async override void OnAppearing()
        {
            base.OnAppearing();
        }
    }


}
