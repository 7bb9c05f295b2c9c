/*
 * Page that hides the navigation bar, binds a ReprintAllViewModel built with the navigation
 * service, loads that view model for the selected category each time the page appears, and clears
 * its data when the page disappears unless the print preview flag is set.
 */
using CalroLix.Controls;
using CalroLix.Interfaces;
using SharedClasses.Model;
using SharedClasses.Utilities;
using SharedClasses.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalroLix.Pages
{
    /// <summary>
    /// View where we can display all the instances of the different reprint submissions.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReprintAllListPage : ContentPage
    {
        public ReprintAllListPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = new ReprintAllViewModel(DependencyService.Get<INavService>());
            // With a top safe area of 44, the row becomes 69 high; with zero, it keeps its XAML
            // height.
            navRow.Height = App.TopSafeArea > 0 ? 25 + App.TopSafeArea : navRow.Height;
        }
        public uint AnimationDuration { get; set; }

        private void TitleTapped(object sender, EventArgs e)
        {
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (BindingContext is ReprintAllViewModel vm)
            {
                // Runs on every appearance, so returning to the page reloads using the current
                // AppSettings.SelectedCategory.
                await vm.InitAsync<CategoryListDisplay>(AppSettings.SelectedCategory);
            }
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();

            // Clearing is skipped while IsPrintPreviewClick is true.
            if (BindingContext is ReprintAllViewModel vm && !vm.IsPrintPreviewClick)
            {
                await vm.ClearDataOnBack(1);
            }
        }
    }
}
