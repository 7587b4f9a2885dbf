/*
 * Builds font family strings for the Stag and StagSans typefaces, computed once when the class is
 * first used and then read as static fields. Every field goes through GetFontLocation, so all of
 * them follow one platform rule and all currently use the otf extension.
 */
using Xamarin.Forms;

namespace Ellalia.Mobile.AppXF.OtherResources
{
    public class FontFamily
    {
        public FontFamily()
        {

        }       
        /// <summary>
        /// On Android the result points at the bundled file followed by '#' and the family name,
        /// e.g. "Stag-Light" becomes "fonts/Stag-Light.otf#Stag-Light"; other platforms get the
        /// bare name.
        /// </summary>
        private static string GetFontLocation(string name, string extension = "otf")
        {
            return Device.RuntimePlatform == Device.Android ? $"fonts/{name}.{extension}#{name}" : name;
        }

        public static string StagLight = GetFontLocation("Stag-Light", "otf");
        public static string StagBook = GetFontLocation("Stag-Book", "otf");
        public static string StagBookItalic = GetFontLocation("Stag-BookItalic", "otf");
        public static string StagLightItalic = GetFontLocation("Stag-LightItalic", "otf");

        public static string StagSansBook = GetFontLocation("StagSans-Book", "otf");
        public static string StagSansBookItalic = GetFontLocation("StagSans-BookItalic", "otf");
        public static string StagSansLight = GetFontLocation("StagSans-Light", "otf");
        public static string StagSansLightItalic = GetFontLocation("StagSans-LightItalic", "otf");
        public static string StagSansThin = GetFontLocation("StagSans-Thin", "otf");
        public static string StagSansThinItalic = GetFontLocation("StagSans-ThinItalic", "otf");
    }
}
