/*
 * Contract for validating, requesting and checking permissions, and for closing when permission is
 * denied.
 */
using SharedClasses;
using System.Threading.Tasks;

namespace CalroLix.Interfaces
{
    public interface IPermissionLogic
    {
        Task ValidatePermissions();
        Task MakePermissionRequest();
        Task<bool> PermissionsCheck();
        Task PermissionDeniedClose();
    }
}
