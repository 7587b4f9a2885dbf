// Stand-in for Auth0.OidcClient (not served here): the sign-in client, run by IdentityModel.OidcClient against https://{Domain}.
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;

namespace Auth0.OidcClient
{
    public class Auth0ClientOptions
    {
        public string Domain { get; set; }

        public string ClientId { get; set; }

        public string Scope { get; set; }

        public IBrowser Browser { get; set; }

        // Defaults to the Android callback Auth0 builds from the app's package (the one LoginActivity's intent filter takes).
        public string RedirectUri { get; set; }
    }

    public interface IAuth0Client
    {
        Task<LoginResult> LoginAsync(object extraParameters = null, CancellationToken cancellationToken = default);
    }

    public class Auth0Client : IAuth0Client
    {
        const string Package = "com.ellalia.mobile.droid.feature";
        readonly Auth0ClientOptions _options;

        public Auth0Client(Auth0ClientOptions options)
        {
            _options = options;
        }

        // Authorization code with PKCE: /authorize in the browser, then the code is traded at /oauth/token.
        // A browser that reports UserCancel gives an error result whose Error is "UserCancel".
        public Task<LoginResult> LoginAsync(object extraParameters = null, CancellationToken cancellationToken = default)
        {
            var authority = "https://" + _options.Domain;
            var client = new IdentityModel.OidcClient.OidcClient(new OidcClientOptions
            {
                Authority = authority,
                ClientId = _options.ClientId,
                Scope = _options.Scope,
                Browser = _options.Browser,
                RedirectUri = _options.RedirectUri ?? $"{Package}://{_options.Domain}/android/{Package}/callback",
                LoadProfile = false,
                IdentityTokenValidator = new NoValidationIdentityTokenValidator(),
                ProviderInformation = new ProviderInformation
                {
                    IssuerName = authority + "/",
                    AuthorizeEndpoint = authority + "/authorize",
                    TokenEndpoint = authority + "/oauth/token",
                    KeySet = new IdentityModel.Jwk.JsonWebKeySet()
                }
            });
            var parameters = new Parameters();
            foreach (var property in extraParameters?.GetType().GetProperties() ?? new System.Reflection.PropertyInfo[0])
            {
                parameters.Add(property.Name, property.GetValue(extraParameters)?.ToString());
            }
            return client.LoginAsync(new LoginRequest { FrontChannelExtraParameters = parameters }, cancellationToken);
        }
    }
}
