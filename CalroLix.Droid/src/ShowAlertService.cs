using System.Threading.Tasks;
using CalroLix.Interfaces;
using Xamarin.Forms;
using AlertDialog = Android.App.AlertDialog;

[assembly: Dependency(typeof(CalroLix.Droid.ShowAlertService))]

namespace CalroLix.Droid
{
    /// <summary>
    /// An alert with one button on Android's AlertDialog; the task ends when the button is
    /// pressed or code closes the alert.
    /// </summary>
    public class ShowAlertService : IShowAlertService
    {
        private AlertDialog alert;
        private TaskCompletionSource<bool> closed;

        public Task ShowAlert(string title, string message, string buttonName)
        {
            var shown = closed = new TaskCompletionSource<bool>();
            Device.BeginInvokeOnMainThread(() =>
            {
                alert = new AlertDialog.Builder(MainActivity.GetInstance()).Create();
                alert.SetTitle(title);
                alert.SetMessage(message);
                alert.SetButton(buttonName, (sender, e) => shown.TrySetResult(true));
                alert.SetCanceledOnTouchOutside(false);
                alert.Show();
            });
            return shown.Task;
        }

        public Task CloseAlert()
        {
            var open = alert;
            Device.BeginInvokeOnMainThread(() => open?.Dismiss());
            closed?.TrySetResult(true);
            return Task.CompletedTask;
        }
    }
}
