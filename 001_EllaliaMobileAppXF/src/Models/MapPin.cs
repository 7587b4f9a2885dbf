using Ellalia.Mobile.AppXF.Enums;

namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// A map pin for a directory listing or an eVoucher outlet; ReferenceId names what it opens.
    /// </summary>
    public class MapPin : Xamarin.Forms.Maps.Pin
    {
        public string ReferenceId { get; set; }

        public double Distance { get; set; }

        public MapPinTypes PinType { get; set; }

        public bool ShowCallout { get; set; }
    }
}
