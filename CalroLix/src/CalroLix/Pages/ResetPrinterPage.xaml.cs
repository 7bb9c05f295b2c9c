/*
 * Creates its own ResetPrinterViewModel, binds the page to it, and awaits its InitAsync(0) each
 * time the page appears.
 */
using CalroLix.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalroLix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPrinterPage : BasePageBlueTheme
    {
        readonly ResetPrinterViewModel vm;
        public ResetPrinterPage()
        {

            InitializeComponent();

            BindingContext = vm = new ResetPrinterViewModel();
        }
        protected async override void OnAppearing()
        {
            // Base OnAppearing runs only after initialization finishes.
            await vm.InitAsync(0);
            base.OnAppearing();
        }
    }
}
