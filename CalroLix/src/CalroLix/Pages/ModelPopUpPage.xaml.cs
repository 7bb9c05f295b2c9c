/*
 * A content page whose constructor only builds its layout from compiled XAML.
 */
using SharedClasses.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalroLix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ModelPopUpPage : ContentPage
    {
        public ModelPopUpPage()
        {
            // Must run first so that elements named in the XAML exist.
            InitializeComponent();
        }
    }
}
