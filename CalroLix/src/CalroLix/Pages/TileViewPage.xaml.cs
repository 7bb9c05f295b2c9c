/*
 * Code-behind for a StackLayout whose child views come from its compiled XAML markup.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalroLix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TileViewPage : StackLayout
    {
        public TileViewPage()
        {
            // Must run first, because XAML-named elements stay null until this call builds them.
            InitializeComponent();
        }
    }
}
