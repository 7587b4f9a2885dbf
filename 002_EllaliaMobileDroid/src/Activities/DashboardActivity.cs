/*
 * Hosts the Xamarin.Forms DashboardPage as a support fragment bound to DashboardViewModel, and
 * drives location permission and tracking while it is shown. On first creation it registers a
 * LocationService singleton tied to this activity. Each OnStart either starts location at once,
 * when fine location is granted, or asks for coarse and fine location and the camera together.
 * OnRequestPermissionsResult then starts location or shows a toast, and also answers camera
 * requests. Intents that carry data are forwarded to ActivityMediator.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Ellalia.Mobile.AppXF.Pages;
using Ellalia.Mobile.AppXF.ViewModels;

namespace Ellalia.Mobile.Droid.Activities
{
    using Android.Content;
    using Android.Support.V4.App;
    using Android.Support.V4.Content;
    using Auth0.OidcClient;
    using Ellalia.Mobile.AppXF;
    using Ellalia.Mobile.AppXF.Services;
    using Xamarin.Forms.Platform.Android;
    using Ellalia.Mobile.Droid.Enums;
    using Ellalia.Mobile.Droid.Helpers;
    using Ellalia.Mobile.Droid.Services;
    using MvvmCross;
    using MvvmCross.Binding.BindingContext;
    using System;
    using System.Threading.Tasks;
    using Xamarin.Essentials;
    

    [Activity(Name = "ellalia.mobile.droid.activities.DashboardActivity", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/AppTheme")]
    public class DashboardActivity : BaseFragmentCachingActivity<DashboardViewModel>
    {
        /// <summary>
        /// Resolved from the MvvmCross container on every access rather than cached.
        /// </summary>
        private IAlertService AlertService => Mvx.IoCProvider.Resolve<IAlertService>();

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Only the first DashboardActivity to be created registers the service, so the
            // singleton keeps that instance as its activity; Initialize runs after registration
            // and before any Start.
            if (!Mvx.IoCProvider.CanResolve<ILocationService>())
            {
                var locationService = new LocationService(this);
                Mvx.IoCProvider.RegisterSingleton<ILocationService>(locationService);
                locationService.Initialize();
            }

            this.SetContentView(Resource.Layout.FrameLayout);
            var dashboardPage = new DashboardPage();
            var dashboardFragment = dashboardPage.CreateSupportFragment(this);
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, dashboardFragment).Commit();

            var bindingSet = this.CreateBindingSet<DashboardActivity, DashboardViewModel>();
            bindingSet.Bind(dashboardPage).For(v => v.BindingContext).To(vm => vm);
            bindingSet.Apply();
        }

        private async void RequestLocationPermission()
        {

            /// Workaround to fix deadlock issue: only seems to happen on API 28 but 
            /// better safect than sorry. Github issue: https://github.com/xamarin/Xamarin.Forms/issues/4208
            await Task.Delay(500);

            // Any one of the three being missing triggers a request for all three under the
            // LocationPermission id.
            if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation) != Android.Content.PM.Permission.Granted ||
                ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessCoarseLocation) != Android.Content.PM.Permission.Granted ||
                ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
            {
                const int requestLocationId = (int)PermissionId.LocationPermission;
                string[] permissions = { Android.Manifest.Permission.AccessCoarseLocation, Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.Camera };
                this.RequestPermissions(permissions, requestLocationId);
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // Only fine location decides the outcome here: a grant of fine location starts
            // tracking even if the camera was refused.
            if (requestCode == (int)PermissionId.LocationPermission)
            {
                string locationPermission = Android.Manifest.Permission.AccessFineLocation;
                if (this.CheckSelfPermission(locationPermission) == Android.Content.PM.Permission.Granted)
                {
                    StartLocation();
                }
                else
                {
                    AlertService.Toast(AppXF.Resources.AppResource.Error_LocationPermissionDenied);
                }
            }
            else if (requestCode == (int)PermissionId.ScanAndPayCamera)
            {
                string cameraPermission = Android.Manifest.Permission.Camera;
                if (this.CheckSelfPermission(cameraPermission) != Android.Content.PM.Permission.Granted)
                {
                    AlertService.Toast(AppXF.Resources.AppResource.Error_NoCamera);
                    return;
                }
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Runs on every start, so returning to the dashboard restarts updates, or asks again
            // if permission is still missing.
            if (CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Granted)
            {
                StartLocation();
            }
            else
            {
                RequestLocationPermission();
            }
        }

        void StartLocation()
        {
            // LocService.Start is posted to the main thread; the settings check that follows may
            // prompt the user to turn location on.
            MainThread.BeginInvokeOnMainThread(() =>
                LocService.Start()
            );
            LocationHelper.TurnOnGPSAndroid(this);
        }

        protected override void OnNewIntent(Android.Content.Intent intent)
        {
            // Only intents with a data URI are passed on, as their data string;
            // CustomAuth0BrowserWithExtraParams waits on this mediator's ActivityMessageReceived
            // event.
            if (intent.Data != null)
            {
                ActivityMediator.Instance.Send(intent.DataString);
            }
        }
    }
}
