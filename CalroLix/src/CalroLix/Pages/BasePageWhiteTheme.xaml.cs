/*
 * Page base that paints the app's root navigation bar white when built and again on every
 * appearance, and offers the current UTC year as text.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CalroLix.Pages
{
    public partial class BasePageWhiteTheme : ContentPage
    {
        public BasePageWhiteTheme()
        {
            // Application.Current.MainPage must be a NavigationPage here, or the cast throws
            // InvalidCastException.
            InitializeComponent();
            ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = Color.FromHex("#FFFFFF");
        }

        /// <summary>
        /// The bar belongs to the shared root page, so white is set again here in case another page
        /// changed it.
        /// </summary>
        protected override void OnAppearing()
        {
            ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = Color.FromHex("#FFFFFF");
            base.OnAppearing();
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
        }

        /// <summary>
        /// The year comes from UTC time, so near New Year it can differ from the local year.
        /// </summary>
        public string Date => DateTime.UtcNow.ToString("yyyy", CultureInfo.CurrentCulture);
    }
}
