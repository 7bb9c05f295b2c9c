using SharedClasses.ViewModel;
using Xamarin.Forms.Xaml;

namespace CalroLix.Pages
{
    /// <summary>
    /// Prompt preservation: how long typed prompt texts are kept; each valid value is saved as it
    /// is entered.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrompPresPage : BasePageBlueTheme
    {
        public PrompPresPage()
        {
            InitializeComponent();
            BindingContext = new PrompPresViewModel();
        }
    }
}
