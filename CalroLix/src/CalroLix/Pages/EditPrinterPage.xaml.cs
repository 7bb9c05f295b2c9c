/*
 * Page for editing a printer: builds an EditPrinterViewModel with the registered navigation
 * service, binds it, and on every appearance has it initialize from AppSettings.NavArg.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalroLix.Interfaces;
using SharedClasses.Utilities;
using SharedClasses.ViewModel;

namespace CalroLix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    public partial class EditPrinterPage : BasePageBlueTheme
    {
        private EditPrinterViewModel _vm { get; }

        public EditPrinterPage()
        {
            InitializeComponent();
            _vm = new EditPrinterViewModel(DependencyService.Get<INavService>());
            this.BindingContext = _vm;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // This tests the current BindingContext rather than _vm, so initialization is skipped
            // if the context has been replaced by another type.
            if (this.BindingContext is EditPrinterViewModel viewModelContext)
            {
                // The page can display before this await finishes.
                await viewModelContext.InitAsync(AppSettings.NavArg);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
