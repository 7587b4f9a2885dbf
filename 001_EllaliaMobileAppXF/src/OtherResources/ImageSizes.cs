using Xamarin.Essentials;
using Xamarin.Forms;

namespace Ellalia.Mobile.AppXF.OtherResources
{
    /// <summary>
    /// Layout sizes taken from the screen when the class is first used.
    /// </summary>
    public class ImageSizes
    {

        /// <summary>
        /// Returns the main display width in layout units: Xamarin.Essentials reports pixels, which
        /// the density turns into the units Xamarin.Forms lays out in.
        /// </summary>
        private static double GetScreenWidth()
        {
            return DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
        }

        /// <summary>
        /// Phones fit two category tiles per row and other devices fit four. For example, 1080
        /// pixels at density 2.625 give a width of about 411, and 206 on a phone.
        /// </summary>
        public static double CategoryWidth = GetScreenWidth() / (Device.Idiom == TargetIdiom.Phone ? 2 : 4);
    }
}
