/*
 * A maintenance screen view model with a back button and two commands that only navigate: one to
 * ResetPrinterViewModel, the other pushing ResetFlexPage bound to ResetFlexViewModel.
 */
using System.Windows.Input;
using CalroLix.Interfaces;
using CalroLix.Pages;
using CalroLix.Properties;
using SharedClasses.ViewModel;
using Xamarin.Forms;

namespace CalroLix.ViewModel
{
    public class AppMaintenanceViewModel : BaseValidationViewModel
    {
        public ICommand ResetPrintCommand { get; set; }
        public ICommand ResetFlexCommand { get; set; }

        public AppMaintenanceViewModel(INavService navService)
            : base(navService)
        {
            Title = AppResources.general_mantenance;
            IsBackButtonVisible = true;
            // The navigation task is started but not awaited, so the command returns before
            // navigation completes.
            ResetPrintCommand = new Command(() =>
            {
                NavService.NavigateTo<ResetPrinterViewModel>().ConfigureAwait(false);
            });

            // This push is awaited inside an async lambda, unlike the print command.
            ResetFlexCommand = new Command
            (async () =>
            {
                await NavService
                    .ModelPushAsync<ResetFlexPage, ResetFlexViewModel>(null, false)
                    .ConfigureAwait(false);
            });
        }


    }
}
