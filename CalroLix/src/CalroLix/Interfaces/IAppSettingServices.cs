/*
 * Contract for fetching app settings asynchronously, completing with a bool.
 */
using System.Threading.Tasks;

namespace CalroLix.Interfaces
{
   public interface IAppSettingServices
    {
        Task<bool> GetAppSettings();
    }
}
