/*
 * Contract for showing an alert with a title, message and button, and for closing it.
 */
using System.Threading.Tasks;

namespace CalroLix.Interfaces
{
    public interface IShowAlertService
    {
        Task ShowAlert(string title, string message, string buttonName);
        Task CloseAlert();

    }
}
