/*
 * Contract returning an info string directly and a device id asynchronously.
 */
using System.Threading.Tasks;

namespace CalroLix.Interfaces
{
    public interface IJalriViaInfo
    {
        string GetJalriViaInfo();
        Task<string> GetDeviceId();
    }
}
