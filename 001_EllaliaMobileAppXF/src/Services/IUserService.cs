/*
 * Holds the signed-in session, including the account, token and relogin flag. It also handles
 * login, logout, password reset and the server checks for mobile and statement access.
 */
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Models;

namespace Ellalia.Mobile.AppXF.Services
{
    public interface IUserService
    {
        Account AccountDetails { get; }

        bool IsNzOrAu { get; }

        /// <summary>
        /// BaseViewModel.ExpireApp sets this to true and resets the credentials before it opens the
        /// login screen.
        /// </summary>
        bool NeedUserRelogin { get; set; }

        string AccessToken { get; }

        bool ResetWebApiToken { get; }

        Task<Account> GetAccount(bool refresh);

        Task<DashboardDTO> GetDashboard();

        /// <summary>
        /// By default the token is returned without the "Bearer" prefix.
        /// </summary>
        string GetAuthToken(bool includeBearer = false);

        void ResetCredentials();

        Task<AuthLoginStatus> Login(string connectionString);

        Task<AuthLoginStatus> Login(string username, string password);

        Task Logout();

        Task<Person> GetUser();

        Task<bool> IsMobileInMobileEnabled();

        /// <summary>
        /// BRewardsService copies this result onto the bPoints activity it returns.
        /// </summary>
        Task<bool> CanUserViewMyBCStatement();

        bool IsTokenValid();

        Task ResetPassword(string email);
    }
}
