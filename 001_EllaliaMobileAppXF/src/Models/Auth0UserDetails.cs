/*
 * User profile read from JSON. The first seven properties use standard OpenID Connect profile keys
 * such as sub and email_verified. The last five use namespaced keys for first name, last name,
 * countries, features and a service token. Every value is typed as string, so EmailVerified and
 * UpdatedAt are kept as text, and Countries and Features are single strings rather than lists.
 */
using Newtonsoft.Json;

namespace Ellalia.Mobile.AppXF.Models
{
    public class Auth0UserDetails
    {
        [JsonProperty("sub")]
        public string Sub { get; set; }

        [JsonProperty("nickname")]
        public string NickName { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("picture")]
        public string Picture { get; set; }

        [JsonProperty("updated_at")]
        public string UpdatedAt { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("email_verified")]
        public string EmailVerified { get; set; }

        [JsonProperty("https://admin.mobile.tallera.com/first_name")]
        public string FirstName { get; set; }

        [JsonProperty("https://admin.mobile.tallera.com/last_name")]
        public string LastName { get; set; }

        [JsonProperty("https://admin.mobile.tallera.com/countries")]
        public string Countries { get; set; }

        [JsonProperty("https://admin.mobile.tallera.com/features")]
        public string Features { get; set; }

        [JsonProperty("https://admin.mobile.tallera.com/service_token")]
        public string ServiceToken { get; set; }
    }
}
