/*
 * Page code that binds a new food item list view model and triggers its refresh command whenever
 * the page appears.
 */
using System.Threading.Tasks;
using SharedClasses.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalroLix.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FoodItemListPage : BasePageBlueTheme
	{

		public FoodItemListPage()
		{
			InitializeComponent();
			BindingContext = new FoodItemListViewModel();
		}


		protected override void OnAppearing()
		{
			base.OnAppearing();

			if (BindingContext is FoodItemListViewModel vm)
			{
				// The command runs on a thread-pool thread, so OnAppearing returns without waiting
				// for the refresh to finish.
				Task.Run(() => { vm.RefreshDataCommand.Execute(null); });
			}
		}
	}
}
