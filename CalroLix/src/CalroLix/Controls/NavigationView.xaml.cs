/*
 * Code-behind for a view whose XAML is compiled ahead and loaded when constructed.
 */
using Xamarin.Forms.Xaml;

namespace CalroLix.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationView
    {
        public NavigationView()
        {
            InitializeComponent();
        }
    }
}
