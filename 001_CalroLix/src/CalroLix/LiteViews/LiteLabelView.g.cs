using SharedClasses.Utilities;
using SharedClasses.ViewModel;
using Xamarin.Forms;

namespace CalroLix.LiteViews
{
[global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
public partial class LiteLabelView : global::Xamarin.Forms.ContentPage {
    
    public LiteLabelView() {
        this.InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        BindingContext = new LabelViewModel(DependencyService.Get<CalroLix.Interfaces.INavService>());
    }

    protected async override void OnAppearing()
    {
        base.OnAppearing();

        var vm = this.BindingContext as LabelViewModel;

        if (vm != null)
        {
            if (vm.cid != null)
                await vm.InitAsync(vm.cid);
            else if (AppSettings.NavArg != null)
                await vm.InitAsync(AppSettings.NavArg);
            else
                await vm.InitAsync(0);  //Initialise labels              
        }

    }

    protected async override void OnDisappearing()
    {
        base.OnDisappearing();

        var vm = this.BindingContext as LabelViewModel;

        if (vm != null)
        {
            //security check, don't clean data in while going to print.
            if (!vm.IsPrintPreviewClick)
                await vm.ClearDataOnBack(1);
        }
    }
}
}
