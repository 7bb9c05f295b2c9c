/*
 * Builds the help page from its compiled XAML and gives each instance its own view model for the
 * page's bindings.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SharedClasses.ViewModel;


namespace CalroLix.Pages
{
    /// <summary>
    /// Help page (about) for the app itself
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpPage : BasePageWhiteTheme
    {
        public HelpPage()
        {
            InitializeComponent();

            // Child elements inherit this binding context, so their XAML bindings resolve against
            // this view model.
            BindingContext = new HelpPageViewModel();

        }
        private void Image_SizeChanged(object sender, EventArgs e)
        {
        }
    }
}
