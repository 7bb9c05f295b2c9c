/*
 * Hosts a label view model and switches row 2 of MainGrid between a list view and a tile view. On
 * appearing, it initialises the view model; on disappearing, it clears the data unless a print
 * preview was opened. Each button click recolours the two buttons, passes the page's
 * BindingContext to the chosen view, stores the choice under "SelectedView" in preferences and
 * swaps the grid child.
 */
using CalroLix.Interfaces;
using SharedClasses.CustomControls;
using SharedClasses.Utilities;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalroLix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LabelPage : ContentPage
    {
        /// <summary>
        /// Created once in the constructor, so the list view is shown at startup; the tile view is
        /// only created on the first tile click.
        /// </summary>
        readonly ListViewPage listDataView;
        TileViewPage titleDataView;

        public LabelPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = new SharedClasses.ViewModel.LabelViewModel(DependencyService.Get<INavService>());
            listDataView = new ListViewPage();
            // With a top safe area of 44, the nav row becomes 69; with 0, it keeps its XAML
            // height.
            navRow.Height = App.TopSafeArea > 0 ? 25 + App.TopSafeArea : navRow.Height;
            MainGrid.Children.Add(listDataView, 0, 2);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (BindingContext is SharedClasses.ViewModel.LabelViewModel viewModel)
            {
                // The view model's own cid wins, then the navigation argument, then 0.
                if (viewModel.cid != null)
                    await viewModel.InitAsync(viewModel.cid);
                else if (AppSettings.NavArg != null)
                    await viewModel.InitAsync(AppSettings.NavArg);
                else
                    await viewModel.InitAsync(0);
            }

            if (Device.Idiom == TargetIdiom.Tablet && Device.RuntimePlatform == Device.Android && !string.IsNullOrEmpty(ShowCategories.Text))
            {
                AssignWidthToDummyLabel();
            }

        }

        protected override async  void OnDisappearing()
        {
            base.OnDisappearing();

            if (BindingContext is SharedClasses.ViewModel.LabelViewModel viewModel)
            {
                // Data is kept when the page was left for print preview.
                if (!viewModel.IsPrintPreviewClick)
                {
                    await viewModel.ClearDataOnBack(1);
                }
            }
            
        }

        private void AssignWidthToDummyLabel()
        {
            int textLength = ShowCategories.Text.Length;

            bool pickerVisible = Description.IsVisible;
        }

        private void RememberView(string pValue)
        {
            Preferences.Set("SelectedView", pValue);
        }

        void List_Button_Clicked(object sender, EventArgs e)
        {
            // White marks the active view's button, grey the inactive one.
            listBtn.BackgroundColor = Color.FromHex("#FFFFFF");
            titleBtn.BackgroundColor = Color.FromHex("#E2E2E2");

            //  Remove titleview and add list view
            if (titleDataView != null)
                MainGrid.Children.Remove(titleDataView);

            // Both views share the page's view model, so switching shows the same data.
            listDataView.BindingContext = BindingContext;

            Device.InvokeOnMainThreadAsync(() =>
            {
                RememberView("ListView");
                // Removing first keeps the view from being added twice when it is already in the
                // grid.
                MainGrid.Children.Remove(listDataView);
                MainGrid.Children.Add(listDataView, 0, 2);
            });
        }

        void Title_Button_Clicked(object sender, EventArgs e)
        {
            titleBtn.BackgroundColor = Color.FromHex("#FFFFFF");
            listBtn.BackgroundColor = Color.FromHex("#E2E2E2");

            // Reuses the existing tile view on later clicks.
            titleDataView = titleDataView ?? new TileViewPage();
            titleDataView.BindingContext = BindingContext;

            //  Remove listview and add tile view
            if (listDataView != null)
                MainGrid.Children.Remove(listDataView);

            Device.InvokeOnMainThreadAsync(() =>
            {
                RememberView("CollectionView");
                MainGrid.Children.Remove(titleDataView);
                MainGrid.Children.Add(titleDataView, 0, 2);
            });
        }
    }
}
