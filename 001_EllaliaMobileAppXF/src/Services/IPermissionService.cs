/*
 * Reports and requests camera permission. The request returns the outcome.
 */
using System.Threading.Tasks;

namespace Ellalia.Mobile.AppXF.Services
{
    public interface IPermissionService
    {
        bool IsCameraAuthorized { get; }

        Task<bool> RequestCameraPermission();
    }
}
