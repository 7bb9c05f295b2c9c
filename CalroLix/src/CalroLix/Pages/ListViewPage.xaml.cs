/*
 * Code-behind for a Grid whose XAML is compiled at build time and loaded on construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalroLix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListViewPage : Grid
    {
        public ListViewPage()
        {
            InitializeComponent();
        }
    }
}
