/*
 * Builds the Brother settings page from compiled XAML and binds it to a view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SharedClasses.ViewModel;

namespace CalroLix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BrotherSettingsPage : BasePageBlueTheme
    {
        public BrotherSettingsPage()
        {
            InitializeComponent();
            // Each page instance gets its own new view model, set after the XAML has loaded.
            this.BindingContext = new BrotherSettingsViewModel();
        }
    }
}
