/*
 * A Xamarin.Forms page that exposes a show flag and a display text as bindable properties and
 * makes itself the binding context, so its XAML binds to them.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalroLix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgressIndicator : ContentPage
    {
        /// <summary>
        /// Two-way binding with a default of false, so a bound view model also receives changes
        /// made on the page.
        /// </summary>
        public static readonly BindableProperty IsShowProperty = BindableProperty.Create(nameof(IsShow), typeof(bool), typeof(ProgressIndicator), default(bool), BindingMode.TwoWay, null);
        public static readonly BindableProperty DisplayTextProperty = BindableProperty.Create(nameof(DisplayText), typeof(string), typeof(ProgressIndicator), string.Empty, BindingMode.TwoWay, null);

        public ProgressIndicator()
        {
            InitializeComponent();
            // Bindings in the XAML resolve IsShow and DisplayText against the page itself.
            BindingContext = this;
        }

        public bool IsShow
        {
            get => (bool)GetValue(IsShowProperty);
            set => SetValue(IsShowProperty, value);
        }

        public string DisplayText
        {
            get => (string)GetValue(DisplayTextProperty);
            set => SetValue(DisplayTextProperty, value);
        }
    }
}
