/*
 * Request bodies whose JsonProperty attributes give lowercase and snake_case keys.
 * ResetPasswordParams sends an email and a connection name. Auth0Params carries grant_type,
 * client_id, audience, username, password and scope. Renaming a C# property leaves its JSON key
 * unchanged, but editing an attribute string changes the key that is sent.
 */
using Newtonsoft.Json;

namespace Ellalia.Mobile.AppXF.Models
{
    public class ResetPasswordParams
    {
        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("connection")]
        public string Connection { get; set; }
    }

    public class Auth0Params
    {
        [JsonProperty("grant_type")]
        public string GrantType { get; set; }

        [JsonProperty("client_id")]
        public string ClientId { get; set; }

        [JsonProperty("audience")]
        public string Audience { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("scope")]
        public string Scope { get; set; }
    }
}
