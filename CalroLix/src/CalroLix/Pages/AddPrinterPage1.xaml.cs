using Xamarin.Forms.Xaml;

namespace CalroLix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddPrinterPage1 : BasePageBlueTheme
    {
        SharedClasses.ViewModel.AddPrinterPage1ViewModel _vm;

        public AddPrinterPage1()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (_vm == null)
            {
                _vm = BindingContext as SharedClasses.ViewModel.AddPrinterPage1ViewModel;
            }
            if (_vm != null)
            {
                _vm.RefreshCommand.Execute(null);
            }
        }
    }
}
