/*
 * Loads the page's compiled XAML layout, hides the navigation bar, and binds the page to a fresh
 * ResetFlexViewModel instance.
 */
using CalroLix.Properties;
using SharedClasses.Model;
using SharedClasses.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalroLix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetFlexPage : ContentPage
    {
        public ResetFlexPage()
        {
            InitializeComponent();
            // This only has an effect when the page is hosted inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = new ResetFlexViewModel();
        }
    }
}
