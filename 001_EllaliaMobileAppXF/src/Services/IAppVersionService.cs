/*
 * Checks the app's version against the minimum version the server reports.
 */
using System.Threading.Tasks;

namespace Ellalia.Mobile.AppXF.Services
{
    public interface IAppVersionService
    {
        Task<string> GetMinimumVersion();

        bool IsVersionSupported();
    }
}
