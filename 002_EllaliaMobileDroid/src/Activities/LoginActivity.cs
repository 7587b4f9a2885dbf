/*
 * Runs sign-in: it shows the Xamarin.Forms LoginPage bound to LoginViewModel and prepares a Chrome
 * Custom Tabs session for the browser step. Once the tabs service connects, the built tab intent
 * and the client are stored in PermissionHelper's static fields together with the manager. Because
 * the activity is SingleTask and its intent filter matches the callback URI, the browser's
 * redirect arrives through OnNewIntent, which passes the data string to ActivityMediator. Android
 * calls OnNewIntent before OnResume, and OnResume cancels the mediator.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.CustomTabs;
using Android.Widget;
using Auth0.OidcClient;
using Ellalia.Mobile.AppXF.Pages;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.Services;
using Ellalia.Mobile.AppXF.ViewModels;
using Ellalia.Mobile.Droid.Helpers;
using IdentityModel.OidcClient;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.AppCompat;
using System;
using Xamarin.Forms.Platform.Android;

namespace Ellalia.Mobile.Droid.Activities
{
    [Activity(Label = "Ellalia",
        Theme = "@style/AppTheme.Splash",
        Name = "ellalia.mobile.droid.activities.LoginActivity",
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
        LaunchMode = Android.Content.PM.LaunchMode.SingleTask)]
    [IntentFilter(
        new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataScheme = "com.ellalia.mobile.droid.feature",
        DataHost = "login-tenant.example",
        DataPathPrefix = "/android/com.ellalia.mobile.droid.feature/callback")]
    [MetaData("android.support.LoginActivity", Value = "ellalia.mobile.droid.activities.LoginActivity")]
    public class LoginActivity : BaseFragmentCachingActivity<LoginViewModel>
    {
        CustomTabsActivityManager _tabActivityManager;
        CustomTabsIntent _tabIntent;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The AiForms dialog library is initialised with this activity before the login page
            // is built.
            AiForms.Dialogs.Dialogs.Init(this);
            this.SetContentView(Resource.Layout.cached_switch_activty_layout);

            var rootAppX = new LoginPage();

            Android.Support.V4.App.Fragment supportFragment = rootAppX.CreateSupportFragment(this);

            this.SupportFragmentManager.BeginTransaction().Replace(Resource.Id.frame_container, supportFragment).Commit();

            var set = this.CreateBindingSet<LoginActivity, LoginViewModel>();
            set.Bind(rootAppX).For(v => v.BindingContext).To(vm => vm);
            set.Apply();

            _tabActivityManager = new CustomTabsActivityManager(this);
            // PermissionHelper receives the manager here, and the client and tab intent later in
            // the connection handler.
            PermissionHelper._tabActivityManager = _tabActivityManager;
            // Removing the handler before adding it leaves exactly one subscription of this
            // handler on the manager.
            _tabActivityManager.CustomTabsServiceConnected -= _tabActivityManager_CustomTabsServiceConnected;
            _tabActivityManager.CustomTabsServiceConnected += _tabActivityManager_CustomTabsServiceConnected;

            // When BindService returns false, no Custom Tabs service was bound, the connection
            // handler will not run, and the user gets a toast instead.
            if (!_tabActivityManager.BindService(null))
            {
                Mvx.IoCProvider.Resolve<IAlertService>().Toast(AppResource.Error_ChromeTabNotSupported, 7);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            ActivityMediator.Instance.Cancel();
        }

        // Runs once the Custom Tabs service has connected. It builds the tab intent on the
        // manager's session and publishes the client and the intent to PermissionHelper.
        private void _tabActivityManager_CustomTabsServiceConnected(Android.Content.ComponentName name, CustomTabsClient client)
        {
            PermissionHelper._customTabclient = client;

            var builder = new CustomTabsIntent.Builder(this._tabActivityManager.Session);
            _tabIntent = builder.Build();

            // NoHistory keeps the launched tab out of the activity history once the user leaves
            // it.
            _tabIntent.Intent.SetFlags(ActivityFlags.NoHistory);
            // Warmup asks the browser to start its process ahead of use so the tab opens faster.
            // The argument is the flags value.
            _tabActivityManager.Warmup(0L);

            PermissionHelper._tabIntent = _tabIntent;
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // A null intent or null data string becomes an empty string, so Send receives a
            // non-null value.
            ActivityMediator.Instance.Send(intent?.DataString ?? string.Empty);
        }
    }



}
