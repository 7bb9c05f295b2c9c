using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using CalroLix.Interfaces;
using CalroLix.DataSources;
using CalroLix.Properties;
using Xamarin.Forms;
using CalroLix;
using SharedClasses.DataSources;
using SharedClasses.Model;

namespace SharedClasses.ViewModel
{
    /// <summary>
    /// Model dialog to warn user before deleting the printer.
    /// </summary>
    public class ModelPopUpViewModel : BaseViewModel
    {
        string _printerName;
        EditPrinterViewModel epv;

        /// <summary>
        /// Firing Command which navigates default the app screen.
        /// </summary>
        public ICommand CloseModelCommand => new Command(CloseModel);

        /// <summary>
        /// Firing Command which deletes the selected printer.
        /// </summary>
        public ICommand DeleteCommand => new Command(DeleteSelectedPrinter);
        public string PrinterName
        {
            get
            {
                return _printerName;
            }
            set
            {
                SetProperty(ref _printerName, value);
            }
        }

        bool _isShowIndicator;

        /// <summary>
        /// True while the selected printer is being deleted.
        /// </summary>
        public bool IsShowIndicator
        {
            get => _isShowIndicator;
            set => SetProperty(ref _isShowIndicator, value);
        }

        /// <summary>
        /// All the work will be done before navigation.
        /// </summary>
        /// <typeparam name="T">argument type.</typeparam>
        /// <param name="arg">edit printer view model type.</param>
        /// <returns>void.</returns>
        public override async Task InitAsync<T>(T arg)
        {
            // Any other argument type leaves epv null; Delete then removes nothing and shows the
            // failure alert.
            epv = arg as EditPrinterViewModel;
            if (epv != null)
            {
                PrinterName = epv.PrinterName;
            }
        }

        /// <summary>
        /// Close model popup if user clicks on cancel button.
        ///<param name="obj">Command parameter.</param>
        /// </summary>
        async void CloseModel(object obj)
        {
            if (!CanNavigate())
            {
                return;
            }
            await NavService.ModelPopAsync(false);
            await NavService.NavigateTo<LinkedPrinterViewModel>();
        }

        /// <summary>
        /// Deletes selected printer.
        ///<param name="obj">Command parameter.</param>
        /// </summary>
        async void DeleteSelectedPrinter(object obj)
        {
            if (!CanNavigate())
            {
                return;
            }
            // Stays 0 unless DeletePrinter reports rows removed, and 0 or less makes the finally
            // block show the alert.
            int result = 0;
            try
            {
                if (epv != null && epv.SelectedPrinterSetup != null)
                {
                    IsShowIndicator = true;
                    result = await PrinterSetupDataSource.DeletePrinter(epv.SelectedPrinterSetup);
                    // Removes the config rows that share the printer's MAC address, so no settings
                    // stay behind for the deleted printer.
                    await DBManager.Instance.ExecuteAsync("delete from PrinterConfigSetup where MacAddress = ?", epv.SelectedPrinterSetup.MacAddress);
                    epv.SelectedPrinterSetup = null;
                }
                // The popup is closed only when no exception was thrown; after an exception the
                // alert and navigation still run.
                await NavService.ModelPopAsync(false);
            }
            catch (Exception e)
            {
                result = 0;
                Console.WriteLine(e.Message);
            }
            finally
            {
                IsShowIndicator = false;
                if (result <= 0)
                {
                    // The alert is posted to the main thread and not awaited, so navigation to the
                    // linked printer list goes on at once.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await NavService.AlertDialogAsync(string.Format(CultureInfo.CurrentCulture, AppResources.Unable_Delete_printer), AppResources.Alert_Txt, AppResources.Ok_Txt).ConfigureAwait(false);
                    });
                }
                await NavService.NavigateTo<LinkedPrinterViewModel>();
            }
        }
    }
}
