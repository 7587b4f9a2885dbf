/*
 * Menu link with Url and Code read from JSON; the JsonIgnore LinkType must be set in code.
 */
using Ellalia.Mobile.AppXF.Enums;
using Newtonsoft.Json;

namespace Ellalia.Mobile.AppXF.Models
{
    public class MobileLinks
    {
        [JsonIgnore]
        public MenuLinks LinkType { get; set; }

        public string Url { get; set; }

        public string Code { get; set; }
    }
}
