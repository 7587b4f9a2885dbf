/*
 * Starts App Center with its analytics and crash reporting modules, using the key in AppCenterKey;
 * Init is the only entry point.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Ellalia.Mobile.Droid.Helpers
{
    public class AppCenterHelper
    {
        private const string AppCenterKey = "YOUR_APP_CENTER_SECRET";

        public static void Init()
        {
            AppCenter.Start(AppCenterKey, typeof(Analytics), typeof(Crashes));
        }
    }
}
