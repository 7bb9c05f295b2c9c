/*
 * Backs the home screen with tap commands for labels, batches and reprints, each gated by the
 * inherited CanNavigate debounce before navigating. The batch and reprint paths also log an
 * analytics event through the shared TrackEvent dictionary and show a shared "Loading..."
 * indicator page first.
 */
using CalroLix.DataSources;
using CalroLix.Interfaces;
using CalroLix.Pages;
using SharedClasses.DataSources;
using SharedClasses.Model;
using SharedClasses.Utilities;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SharedClasses.ViewModel
{
    public class MainPageViewModel : BaseViewModel
    {
        public MainPageViewModel()
        {
            _indiPage = new ProgressIndicator()
            {
                IsShow = true,
                DisplayText = "Loading..."
            };
            LabelTapped = new Command(async () =>
            {
                if (!CanNavigate())
                    return;

                AppSettings.NavStartTime = DateTime.Now;
                // Clears shared navigation state so the label screen starts with no earlier
                // argument or category; the navigation parameter is null as well.
                AppSettings.NavArg = null;
                AppSettings.SelectedCategory = null;
                await NavService.NavigateTo<LabelViewModel, CategoryListDisplay>(null).ConfigureAwait(false);
            });
            BatchesTapped = new Command(async () =>
            {
                await BatchesTappedAction().ConfigureAwait(false);
            });
            ReprintTapped = new Command(async () =>
            {
                if (!CanNavigate())
                    return;

                AppSettings.NavStartTime = DateTime.Now;
                AppSettings.NavArg = null;
                AppSettings.SelectedCategory = null;
                indicatorService.ShowIndicatorPage(_indiPage);

                //APP CENTER Event for Reprint
                TrackEvent.dictEvent.Clear();
                TrackEvent.dictEvent.Add("Button", "Reprint Tapped");
                TrackEvent.TrackThisEvent(TrackEvent.dictEvent);

                await NavService.NavigateTo<ReprintAllViewModel>().ConfigureAwait(false);
            });

            // HomeCommand navigates to this view model, so the home icon is hidden on its own
            // page.
            IsVisibleHomeIcon = false;
        }

        public ICommand LabelTapped { get; set; }
        public ICommand BatchesTapped { get; set; }
        public ICommand ReprintTapped { get; set; }
        public override void Init()
        {
            base.Init();
        }

        private async Task BatchesTappedAction()
        {
            // The start time is set before the debounce check, so it changes even when the tap is
            // rejected.
            AppSettings.NavStartTime = DateTime.Now;
            if (!CanNavigate())
                return;

            // TrackEvent.dictEvent is shared, so it is emptied before the single Button entry is
            // added and sent.
            TrackEvent.dictEvent.Clear();
            TrackEvent.dictEvent.Add("Button", "Batch Tapped");
            TrackEvent.TrackThisEvent(TrackEvent.dictEvent);
            indicatorService.ShowIndicatorPage(_indiPage);
            await NavService.NavigateTo<BatchViewModel>().ConfigureAwait(false);
        }

        private readonly ContentPage _indiPage;
        /// <summary>
        /// Field initialisers run before the constructor body, so the service is resolved before
        /// the commands exist.
        /// </summary>
        private readonly IActivityIndicatorService indicatorService = DependencyService.Resolve<IActivityIndicatorService>();
    }
}
