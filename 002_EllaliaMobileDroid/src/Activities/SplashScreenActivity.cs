using Android.App;
using Android.Content.PM;
using Ellalia.Mobile.AppXF;
using MvvmCross.Droid.Support.V7.AppCompat;

namespace Ellalia.Mobile.Droid.Activities
{
    /// <summary>
    /// The launcher: runs the MvvmCross setup, after which AppStart opens Login or Dashboard.
    /// NoHistory drops it from the back stack once the first screen starts.
    /// </summary>
    [Activity(Label = "Ellalia", MainLauncher = true, NoHistory = true, Theme = "@style/AppTheme.Splash", Name = "ellalia.mobile.droid.activities.SplashScreenActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashScreenActivity : MvxSplashScreenAppCompatActivity<CustomMvxSetup, MvxApp>
    {
    }
}
