/*
 * Contract that validates a location code asynchronously and yields a Location.
 */
using SharedClasses;
using System.Threading.Tasks;

namespace CalroLix.Interfaces
{
    public interface ILocationRestService
    {
        Task<Location> ValidateLocationCode(string locationCode);
    }
}
