/*
 * Static colors shared across the app: a lime and a dark gray parsed from hex strings, plus plain
 * white.
 */
using Xamarin.Forms;
namespace Ellalia.Mobile.AppXF.OtherResources
{
    public class Colors
    {
        public Colors()
        {

        }
        public static Color bc_lime = Color.FromHex("#95CE2E");
        public static Color bc_gray = Color.FromHex("#2D2D2D");
        public static Color White = Color.White;
    }
}
