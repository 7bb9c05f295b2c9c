using System;
using CalroLix.Interfaces;
using SharedClasses.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalroLix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryReprintPage : BasePageBlueTheme
    {
        CategoryReprintViewModel vm;
        
        public CategoryReprintPage()
        {
            InitializeComponent();

            // The view model gets its navigation service from DependencyService and is stored both
            // as BindingContext and in the field, so OnAppearing works on the same instance the
            // XAML binds to.
            BindingContext = vm = new CategoryReprintViewModel(DependencyService.Get<INavService>());
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance of the page, passing null as the argument.
            await vm?.NavigatingFromAsync(null);
        }
    }
}
