using Newtonsoft.Json;

namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// An Ellalia office. GroupHeading is set by the app for the grouped list.
    /// </summary>
    public class EllaliaOfficesDto
    {
        public string Name { get; set; }

        public string BusinessName { get; set; }

        public string AddressString { get; set; }

        public string Phone { get; set; }

        public string State { get; set; }

        [JsonIgnore]
        public string GroupHeading { get; set; }
    }
}
