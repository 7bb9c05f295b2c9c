/*
 * Shows the about screen and, each time it appears, starts a data refresh on its view model
 * without blocking the page.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalroLix.Properties;
using SharedViewModel=SharedClasses.ViewModel;

namespace CalroLix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : BasePageBlueTheme
    {
        #region Methods     
        /// <summary>
        /// Constructor Method
        /// </summary>
        public AboutPage()
        {
            InitializeComponent();
                      
        }        

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A null binding context or one of another type yields null, so no refresh happens.
            var vm = BindingContext as SharedViewModel.AboutPageViewModel;
            if (vm != null)
            {
                // The command runs on a thread-pool task that is not awaited, so OnAppearing
                // returns at once.
                Task.Run(() =>
                {
                    vm.RefreshDataCommand.Execute(null);
                });
            }
        }
        #endregion
    }
}
