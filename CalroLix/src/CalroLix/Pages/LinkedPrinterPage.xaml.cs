/*
 * Binds the page to a LinkedPrinterViewModel that receives the navigation service from
 * DependencyService, and rebuilds its printer list each time the page appears, before the base
 * appearing logic runs.
 */
using CalroLix.Interfaces;
using SharedClasses.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalroLix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LinkedPrinterPage : BasePageBlueTheme
    {
        public LinkedPrinterPage()
        {
            InitializeComponent();
            BindingContext = new LinkedPrinterViewModel(DependencyService.Get<INavService>());
        }

        /// <summary>
        /// The rebuild is skipped if BindingContext is no longer a LinkedPrinterViewModel.
        /// </summary>
        protected override void OnAppearing()
        {
            (BindingContext as LinkedPrinterViewModel)?.BuildInitPrinterList();
            base.OnAppearing();
        }
    }
}
