/*
 * Contract for showing a ContentPage as a loading indicator and hiding it.
 */
using Xamarin.Forms;

namespace CalroLix.Interfaces
{
    public interface IActivityIndicatorService
    {
        void ShowIndicatorPage(ContentPage loadingIndicatorPage);
        void HideIndicatorPage();
    }
}
