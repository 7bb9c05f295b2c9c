/*
 * Builds the maintenance page from its compiled XAML and binds it to its view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalroLix.ViewModel;
using CalroLix.Interfaces;
namespace CalroLix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppMaintenance : BasePageBlueTheme
    {
		public AppMaintenance()
		{
			InitializeComponent();
			// The navigation service is looked up through DependencyService each time a page is
			// constructed.
			BindingContext = new AppMaintenanceViewModel(Xamarin.Forms.DependencyService.Get<INavService>());
		}
    }
}
