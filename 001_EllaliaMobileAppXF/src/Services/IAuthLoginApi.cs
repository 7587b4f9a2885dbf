/*
 * Declares a Refit client for user-info, token, logout and password-reset calls; each returns the
 * raw HttpResponseMessage, so callers check the status and read the body themselves.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Models;
using Refit;

namespace Ellalia.Mobile.AppXF.Services
{
    [Headers(BaseRoutes.AuthLoginBaseRoute)]    
    public interface IAuthLoginApi
    {
        [Get("/UserInfo")]
        Task<HttpResponseMessage> UserInfo();
        [Post("/GetAuth0Token")]
        Task<HttpResponseMessage> GetAuth0Token(Auth0Params auth0Params);

        [Get("/Logout")]
        Task<HttpResponseMessage> Logout();

        [Post("/ResetPassword")]
        Task<HttpResponseMessage> ResetPassword(ResetPasswordParams auth0Params);

    }
}
