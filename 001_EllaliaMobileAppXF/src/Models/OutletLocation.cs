using Newtonsoft.Json;

namespace Ellalia.Mobile.AppXF.Models
{
    public class OutletLocation
    {
        public double Lat { get; set; }

        public double Lon { get; set; }

        public string GeocodedAddress { get; set; }

        /// <summary>
        /// Distance from the member, worked out by the app.
        /// </summary>
        [JsonIgnore]
        public double Distance { get; set; }
    }
}
