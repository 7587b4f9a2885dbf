/*
 * Serves as the shared base for the app's activities, pairing an MvvmCross AppCompat activity with
 * a view model of type T. It gives subclasses two services from the MvvmCross IoC container. On
 * teardown it releases the window's background drawable before handing off to the framework.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Ellalia.Mobile.AppXF.Services;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.ViewModels;

namespace Ellalia.Mobile.Droid.Activities
{
    [Activity(Label = "BaseFragmentCachingActivity", Theme = "@style/AppTheme.Home", Name = "ellalia.mobile.droid.activities.BaseFragmentCachingActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Locale | Android.Content.PM.ConfigChanges.Orientation)]
    public class BaseFragmentCachingActivity<T> : MvxAppCompatActivity<T> where T : class, IMvxViewModel
    {
        /// <summary>
        /// These properties are expression-bodied, so each read resolves the service from the IoC
        /// container again instead of caching it.
        /// </summary>
        protected IResourceProviderService ResourceProvider => Mvx.IoCProvider.Resolve<IResourceProviderService>();

        protected ILocationService LocService => Mvx.IoCProvider.Resolve<ILocationService>();

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }

        protected override void OnDestroy()
        {
            // The null-conditional Dispose copes with a window that has no background. Clearing
            // the reference afterwards stops the decor view from holding the disposed drawable.
            Window.DecorView.Background?.Dispose();
            Window.DecorView.Background = null;

            base.OnDestroy();
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
        }
    }
}
