using SharedClasses.Utilities;
using SharedClasses.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalroLix.LiteViews
{
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LiteLabelView : ContentPage {
    
    public LiteLabelView() {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        BindingContext = new LabelViewModel(DependencyService.Get<CalroLix.Interfaces.INavService>());
    }

    protected async override void OnAppearing()
    {
        base.OnAppearing();

        var vm = BindingContext as LabelViewModel;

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

        var vm = BindingContext as LabelViewModel;

        if (vm != null)
        {
            //security check, don't clean data in while going to print.
            if (!vm.IsPrintPreviewClick)
                await vm.ClearDataOnBack(1);
        }
    }
}
}
