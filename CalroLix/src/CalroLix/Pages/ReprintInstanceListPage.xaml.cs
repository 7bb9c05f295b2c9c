/*
 * Gives the page a view model wired to the navigation service, then loads it from the shared
 * navigation argument every time the page appears.
 */
using CalroLix.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SharedClasses.Utilities;

namespace CalroLix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReprintInstanceListPage : BasePageBlueTheme
    {
        public ReprintInstanceListPage()
        {
            InitializeComponent();
            this.BindingContext = new ReprintInstanceViewModel(DependencyService.Get<Interfaces.INavService>());
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            if (this.BindingContext is ReprintInstanceViewModel vm)
            {
                // This runs on each appearance, so coming back to the page loads it again from
                // whatever NavArg holds at that moment.
                await vm.InitAsync<object>(AppSettings.NavArg);
            }
        }
    }
}
