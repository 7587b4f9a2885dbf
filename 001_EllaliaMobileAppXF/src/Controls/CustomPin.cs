using Xamarin.Forms.Maps;

namespace Ellalia.Mobile.AppXF.Controls
{
    /// <summary>
    /// A map pin for a directory listing (or the user's position). Pins with an Identifier are the
    /// same pin when their Identifiers match, so CustomPins.Contains finds a rebuilt pin.
    /// </summary>
    public class CustomPin : Pin
    {
        public string Identifier { get; set; }
        public string Url { get; set; }
        public string Phone { get; set; }
        public string ImageThumbnailUrl { get; set; }
        public bool IsCurrentLocation { get; set; }

        public override bool Equals(object obj) =>
            Identifier != null ? obj is CustomPin other && Identifier == other.Identifier : base.Equals(obj);

        public override int GetHashCode() => Identifier?.GetHashCode() ?? base.GetHashCode();
    }
}
