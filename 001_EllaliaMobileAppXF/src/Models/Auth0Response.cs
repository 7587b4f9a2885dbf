/*
 * Token response read from access_token and expires_in; ExpiresIn is an int and stays 0 when the
 * key is absent.
 */
using Newtonsoft.Json;

namespace Ellalia.Mobile.AppXF.Models
{
    public class Auth0Response
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }
    }
}
