/*
 * Page whose compiled XAML layout binds to a new ZPLTestViewModel created for each page instance.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalroLix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZPLTest : ContentPage
    {
        public ZPLTest()
        {
            InitializeComponent();
            BindingContext = new ViewModel.ZPLTestViewModel();
        }
    }
}
