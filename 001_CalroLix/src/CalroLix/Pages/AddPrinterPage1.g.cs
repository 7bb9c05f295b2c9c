#pragma warning disable 1591

namespace CalroLix.Pages {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class AddPrinterPage1 : BasePageBlueTheme {
        
        SharedClasses.ViewModel.AddPrinterPage1ViewModel _vm;
        
        public AddPrinterPage1() {
            this.InitializeComponent();
        }
        
        protected override void OnAppearing() {
            base.OnAppearing();
            if ((this._vm == null)) {
                _vm = (this.BindingContext as SharedClasses.ViewModel.AddPrinterPage1ViewModel);
            }
            if ((_vm != null)) {
                this._vm.RefreshCommand.Execute(null);
            }
        }
    }
}

#pragma warning restore 1591
