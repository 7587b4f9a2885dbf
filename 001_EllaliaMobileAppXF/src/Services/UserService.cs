/*
 * Holds the signed-in user's access token, account and some cached results, and turns web service
 * calls into login, logout and account outcomes. Both Login overloads store the token and its
 * expiry, then call GetAccount(true). That fetches the account, language and dashboard and stamps
 * the login time that IsTokenValid later measures against. AccountDetails reads as null whenever
 * no token is held. ResetCredentials runs on logout and on some failed logins, and clears the
 * token, account and caches together. User and dashboard results are reused for five minutes, and
 * the statement permission is kept until credentials are reset.
 */
namespace Ellalia.Mobile.AppXF.Services
{
    using System;
    using System.Diagnostics;
    using System.Threading.Tasks;
    using Ellalia.Mobile.AppXF.Enums;
    using Ellalia.Mobile.AppXF.Exceptions;
    using Ellalia.Mobile.AppXF.Helpers;
    using Ellalia.Mobile.AppXF.Models;
    using Ellalia.Mobile.AppXF.Resources;

    public class UserService : IUserService
    {
        /// <summary>
        /// Each service property resolves from the MvvmCross container on every access instead of
        /// being held in a field.
        /// </summary>
        private IWebService WebService { get => MvvmCross.Mvx.IoCProvider.Resolve<IWebService>(); }

        private IUserSettingsService UserSettingsService { get => MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsService>(); }
        private IResourceProviderService ResourceProvider { get => MvvmCross.Mvx.IoCProvider.Resolve<IResourceProviderService>(); }

        private IDeviceLocale DeviceLocale { get => MvvmCross.Mvx.IoCProvider.Resolve<IDeviceLocale>(); }

        private IAlertService AlertService { get => MvvmCross.Mvx.IoCProvider.Resolve<IAlertService>(); }

        private Account _accountDetails;

        private Person _cachedPerson;

        private DashboardDTO _cachedDashboard;

        private bool? _canViewBCStatement;

        private DateTime? _cacheLastUpdated;
        private DateTime? _cachedDashboardLastUpdated;

        public Account AccountDetails
        {
            get
            {
                // Without a token the stored account is also dropped, so the field is null from
                // then on.
                if (string.IsNullOrWhiteSpace(this.GetAuthToken()))
                {
                    this._accountDetails = null;
                    return this._accountDetails;
                }

                return this._accountDetails;
            }

            set
            {
                this._accountDetails = value;
            }
        }

        public bool IsNzOrAu => this.AccountDetails.MyCountry != null && (this.AccountDetails.MyCountry.CountryId == (int)CountryEnums.Australia || this.AccountDetails.MyCountry.CountryId == (int)CountryEnums.NewZealand);

        public bool NeedUserRelogin { get; set; }

        public string AccessToken { get; private set; }

        public bool ResetWebApiToken { get; private set; }

        /// <summary>
        /// Returns the cached account unless refresh is set. A null result becomes NotRegistered
        /// and a service fault becomes Restricted; any other network error reaches the caller.
        /// </summary>
        public async Task<Account> GetAccount(bool refresh)
        {
            if (!refresh && this.AccountDetails != null)
            {
                return this.AccountDetails;
            }

            var details = new Account();

            try
            {
                details = await this.GetAccountDetail();
                // The field is assigned before the null check, so a failed fetch also clears the
                // cached account.
                this.AccountDetails = details;
                if (details == null)
                {
                    throw new NetworkErrorResponseException("System.NullReferenceException", new MyServiceErrorResponse { Message = "Failed to get user information. Please try again", ExceptionType = "System.NullReferenceException" });
                }
            }
            catch (NetworkErrorResponseException e)
            {
                // Only these two exception-type strings map to account statuses; the null-account
                // case is the one raised just above.
                if (e.Response.ExceptionType == "System.NullReferenceException")
                {
                    throw new WebServiceAccountException(e.Response.Message, AccountStatus.NotRegistered);
                }

                if (e.Response.ExceptionType == "System.ServiceModel.FaultException")
                {
                    throw new WebServiceAccountException(e.Response.Message, AccountStatus.Restricted);
                }

                // Any other failure reaches the caller rather than an empty account.
                throw;
            }

            return details;
        }

        public async Task<DashboardDTO> GetDashboard()
        {
            // Example: with a cache stamped 10:00, a call at 10:04 returns the cache and a call at
            // 10:05 fetches again. A null response leaves the cache empty, so the next call
            // fetches whatever its age.
            if (_cachedDashboard != null && _cachedDashboardLastUpdated.HasValue)
            {
                var lapsed = DateTime.Now - _cachedDashboardLastUpdated;
                if (lapsed.Value.TotalMinutes < 5)
                    return _cachedDashboard;
            }

            // The timestamp is taken before the request, so it marks when the fetch began.
            _cachedDashboardLastUpdated = DateTime.Now;

            var apiResponse = await WebService.GetDashboard();
            _cachedDashboard = apiResponse.Content;

            return _cachedDashboard;
        }

        private async Task<Account> GetAccountDetail()
        {
            var details = (await this.WebService.GetResponseAsync<Account>(this.WebService.GetAccount())).Content;

            // Language and dashboard are requested only once an account has been returned.
            if (details != null)
            {
                var languageResponse = await WebService.GetSelectedLanguage();
                await WebService.GetDashboard();
                var selectedLanguage = languageResponse.Content;

                if (selectedLanguage != null)
                {
                    // When Person is missing, the code falls back to en-AU and PersonId 0, and
                    // UserSettingsService treats 0 as no user.
                    details.SelectedLanguageCode = selectedLanguage.Person?.LanguageCode ?? "en-AU";
                    details.PersonId = selectedLanguage.Person?.Id ?? 0;
                }
                // Fractions of a second are dropped; IsTokenValid adds the token expiry to this
                // stored value.
                var now = DateTime.Now.ToLocalTime();
                var time = now.TimeOfDay;
                Settings.LastLoginDate = new DateTime(now.Year, now.Month, now.Day, time.Hours, time.Minutes, time.Seconds);

                // UserSettingsService reads the account id from AccountDetails, and GetAccount
                // assigns that only after this method returns. So this default distance setting is
                // keyed by whatever account was held before, or 0.
                if (this.ResourceProvider.Culture?.TextInfo.CultureName.ToLower() == "en")
                {
                    if (this.UserSettingsService.GetSetting(SettingsTypeEnum.DistanceType) == null)
                    {
                        this.UserSettingsService.SetSetting(SettingsTypeEnum.DistanceType, 2.ToString());
                    }
                }
            }

            // A missing account flags the web API token for reset; a found one clears the flag.
            this.ResetWebApiToken = details == null;
            return details;
        }

        public string GetAuthToken(bool includeBearer = false)
        {
            // Example: token abc yields abc, or Bearer abc with includeBearer. An empty or
            // whitespace token gives null either way.
            if (string.IsNullOrWhiteSpace(this.AccessToken))
            {
                return null;
            }
            var prefix = includeBearer ? "Bearer " : string.Empty;
            return prefix + this.AccessToken;
        }

        public void ResetCredentials()
        {
            this.AccessToken = null;

            // With zero expiry, IsTokenValid compares against the last login time itself, which
            // has already passed.
            Settings.AccessTokenExpiry = 0;

            this.AccountDetails = null;

            ResetWebApiToken = true;

            _cachedPerson = null;
            _cachedDashboard = null;
            _canViewBCStatement = null;

            WebService.ResetApis();
        }

        public async Task<AuthLoginStatus> Login(string connectionString)
        {
            try
            {
                var loginResult = await DeviceLocale.AuthClient.LoginAsync(new { audience = "https://service.example/api", sso = "false", connection = connectionString });
                if (loginResult.IsError)
                {
                    // A cancelled sign-in and any other error both clear credentials and differ
                    // only in the status returned.
                    return SetLoginToFailed(loginResult.Error.Contains("UserCancel") ? AuthLoginStatus.Canceled : AuthLoginStatus.Failed);
                }
                var accessToken = loginResult.AccessToken;
                var idToken = loginResult.IdentityToken;

                // Failing here leaves credentials as they were; this happens only when both tokens
                // are blank.
                if (string.IsNullOrWhiteSpace(accessToken) && string.IsNullOrWhiteSpace(idToken))
                {
                    return AuthLoginStatus.Failed;
                }

                this.AccessToken = accessToken;

                Settings.AccessTokenExpiry = loginResult.TokenResponse?.ExpiresIn ?? 0;

                var userDetails = await GetAccount(true);

                return userDetails != null ? AuthLoginStatus.Success : AuthLoginStatus.Failed;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return SetLoginToFailed(AuthLoginStatus.Failed);
            }
        }

        /// <summary>
        /// Nothing is caught here, so exceptions from the token request or from GetAccount reach
        /// the caller.
        /// </summary>
        public async Task<AuthLoginStatus> Login(string username, string password)
        {
            var apiResponse = await WebService.GetAuth0Token(username, password);
            var loginResult = apiResponse.Content;

            if (loginResult != null)
            {
                var accessToken = loginResult.AccessToken;
                // A blank access token fails without clearing credentials, while a missing result
                // does clear them.
                if (string.IsNullOrWhiteSpace(accessToken))
                    return AuthLoginStatus.Failed;

                AccessToken = accessToken;

                Settings.AccessTokenExpiry = loginResult.ExpiresIn;

                var userDetails = await GetAccount(true);

                return userDetails != null ? AuthLoginStatus.Success : AuthLoginStatus.Failed;
            }

            return SetLoginToFailed(AuthLoginStatus.Failed);
        }

        private AuthLoginStatus SetLoginToFailed(AuthLoginStatus state)
        {
            this.ResetCredentials();
            return state;
        }

        public async Task Logout()
        {
            try
            {
                await WebService.Logout();
                // Credentials are cleared only when the server logout completes; a thrown error is
                // just logged and the token stays in place.
                ResetCredentials();
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
            }

        }

        public async Task<Person> GetUser()
        {
            // Uses the same five-minute reuse as GetDashboard, with its own timestamp.
            if (_cachedPerson != null && _cacheLastUpdated.HasValue)
            {
                var lapsed = DateTime.Now - _cacheLastUpdated;
                if (lapsed.Value.TotalMinutes < 5)
                    return _cachedPerson;
            }

            _cacheLastUpdated = DateTime.Now;

            var apiResponse = await WebService.GetMe();
            _cachedPerson = apiResponse.Content;

            return _cachedPerson;
        }

        public async Task<bool> IsMobileInMobileEnabled()
        {
            var apiResponse = await WebService.IsMobileInMobileEnabled();
            if (apiResponse.IsSuccess && apiResponse.Content != null)
            {
                var result = apiResponse.Content;

                // Only a successful response whose Value is exactly the string 1 counts as
                // enabled.
                return result.Value == "1";
            }

            return false;
        }

        /// <summary>
        /// Cached until ResetCredentials.
        /// </summary>
        public async Task<bool> CanUserViewMyBCStatement()
        {

            if (!_canViewBCStatement.HasValue)
            {
                var apiResponse = await WebService.CanViewStatements();
                _canViewBCStatement = apiResponse.Content;
            }

            return _canViewBCStatement.Value;
        }

        public bool IsTokenValid()
        {
            var token = GetAuthToken();
            if (token != null)
            {
               // Example: a last login at 10:00:00 with expiry 3600 keeps the token valid until
               // 11:00:00 local time.
               return (DateTime.Now < Settings.LastLoginDate.AddSeconds(Settings.AccessTokenExpiry));
            }
            return false;
        }

        public async Task ResetPassword(string email)
        {
            var resetResult = await WebService.ResetPassword(email);
            // Nothing is shown when the result is null.
            if (resetResult != null)
            {
                this.AlertService.Alert(AppResource.WeJustSentYouAnEmail);
            }
        }
    }
}
