/*
 * Xamarin.Forms page that uses itself as its binding context and exposes a bindable boolean, false
 * by default, for its own XAML bindings to read.
 */
using Xamarin.Forms;

using Xamarin.Forms.Xaml;



using System.Runtime.CompilerServices;


namespace CalroLix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IndicatorPage : ContentPage
    {
        public IndicatorPage()
        {
            InitializeComponent();
            // Bindings in the page's XAML resolve against the page itself, so they can reach the
            // flag declared below.
            BindingContext = this;
        }
        
        public static readonly BindableProperty IsVisiblePrinterIndicatorProperty = BindableProperty.Create(nameof(IsVisiblePrinterIndicator), typeof(bool), typeof(IndicatorPage), false, BindingMode.OneWay);

        public bool IsVisiblePrinterIndicator
        {
            get { return (bool)GetValue(IsVisiblePrinterIndicatorProperty); }
            set { SetValue(IsVisiblePrinterIndicatorProperty, value); }
        }
    }
}
