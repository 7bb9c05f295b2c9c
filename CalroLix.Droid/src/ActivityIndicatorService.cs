using CalroLix.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(CalroLix.Droid.ActivityIndicatorService))]

namespace CalroLix.Droid
{
    /// <summary>
    /// Shows the given page over the current one as a busy overlay until it is hidden.
    /// </summary>
    public class ActivityIndicatorService : IActivityIndicatorService
    {
        /// <summary>The overlay now shown, or null.</summary>
        public ContentPage Overlay { get; private set; }

        public void ShowIndicatorPage(ContentPage loadingIndicatorPage) => Device.BeginInvokeOnMainThread(() =>
        {
            loadingIndicatorPage.Parent = Application.Current;
            loadingIndicatorPage.IsPlatformEnabled = true;
            Overlay = loadingIndicatorPage;
        });

        public void HideIndicatorPage() => Device.BeginInvokeOnMainThread(() => Overlay = null);
    }
}
