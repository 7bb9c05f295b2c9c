/*
 * Shows a category page bound to a view model that gets the registered navigation service and is
 * initialized with zero whenever the page appears.
 */
using System;
using Xamarin.Forms;
using SharedClasses.ViewModel;
using CalroLix.Interfaces;

namespace CalroLix.Pages
{
    public partial class CategoryPage : BasePageBlueTheme
    {
        public CategoryPage()
        {
            InitializeComponent();

            BindingContext = new CategoryViewModel(DependencyService.Get<INavService>());
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Skips initialization if the binding context was replaced by another type.
            if (BindingContext is CategoryViewModel vm)
            {
                await vm.InitAsync(0);
            }
        }
    }
}
