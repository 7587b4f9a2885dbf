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
        /// Returns the main display width as reported by Xamarin.Essentials.
        /// </summary>
        private static double GetScreenWidth()
        {
            return DeviceDisplay.MainDisplayInfo.Width;
        }

        /// <summary>
        /// Phones fit two category tiles per row and other devices fit four. For example, a width
        /// of 1080 gives 540 on a phone.
        /// </summary>
        public static double CategoryWidth = GetScreenWidth() / (Device.Idiom == TargetIdiom.Phone ? 2 : 4);
    }
}
