// Stand-in for Stormlion.PhotoBrowser's Android start-up (not served here): the browser records what it shows, so no activity presents it.
// The only Platform type the Droid head's imports see (the Xamarin.Forms.Platform.Android stand-in declares none).
namespace Stormlion.PhotoBrowser.Droid
{
    public static class Platform
    {
        public static void Init(Android.App.Activity activity)
        {
        }
    }
}
