/*
 * Paints the navigation bar blue when the page is built and again each time it appears, and
 * exposes the current UTC year as text; both colour casts throw unless the app's main page is a
 * NavigationPage.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalroLix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasePageBlueTheme : ContentPage
    {
        public BasePageBlueTheme()
        {
            InitializeComponent();
#pragma warning disable CA1416 // Validate platform compatibility
            ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = Color.FromHex("#0081c6");

#pragma warning restore CA1416 // Validate platform compatibility
        }

        /// <summary>
        /// The constructor runs once, so the colour is reapplied on every appearance.
        /// </summary>
        protected override void OnAppearing()
        {
#pragma warning disable CA1416 // Validate platform compatibility
            ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = Color.FromHex("#0081c6");

#pragma warning restore CA1416 // Validate platform compatibility
            base.OnAppearing();
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
        }

        /// <summary>
        /// Recomputed on each read in UTC, so around New Year it can differ from the local year.
        /// </summary>
        public string Date => DateTime.UtcNow.ToString("yyyy");
    }
}
