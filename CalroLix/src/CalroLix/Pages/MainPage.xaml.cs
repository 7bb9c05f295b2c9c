/*
 * Builds the page's compiled XAML layout, then gives it a freshly created view model as the source
 * for its bindings.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalroLix.Properties;
using Xamarin.Essentials;
using SharedClasses.CustomControls;
using System.ComponentModel;

namespace CalroLix.Pages
{
    [DesignTimeVisible(false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage 
    {
        public MainPage() : base()
        {
            InitializeComponent();

            // Each page instance creates its own view model, which its XAML bindings read from.
            BindingContext = new SharedClasses.ViewModel.MainPageViewModel();
        }
    }
}
