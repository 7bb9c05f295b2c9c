/*
 * Contract that submits an AuthUser for login and yields a User.
 */
using SharedClasses;
using System.Threading.Tasks;

namespace CalroLix.Interfaces
{
    public interface ILoginRestService
    {
        Task<User> ExecuteLogin(AuthUser user);
    }
}
