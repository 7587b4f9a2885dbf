/*
 * Declares a Refit client whose single GET call returns the raw HTTP response, unparsed, to the
 * caller.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Refit;

namespace Ellalia.Mobile.AppXF.Services
{
    [Headers(BaseRoutes.AnonymousBaseRoute)]
    public interface IAnonymousWebApi
    {
        [Get("/GetMinimumVersion")]
        Task<HttpResponseMessage> GetMinimumVersion();
    }
}
