/*
 * Contract for a named activity with a start task and a scheduled task, the latter told whether
 * time has expired.
 */
using System.Threading.Tasks;

namespace CalroLix.Interfaces
{
    public interface ITimerActivity
    {
        string ActivityName { get; }
        Task OnScheduleTaskAsync(bool hasTimeExpired);
        Task OnStartTaskAsync();
    }
}
