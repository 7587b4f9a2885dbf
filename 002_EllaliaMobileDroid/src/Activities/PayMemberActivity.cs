/*
 * Hosts the Xamarin.Forms PayMemberPage bound to PayMemberViewModel, set up the same way as the
 * app's other single-page activities. It also receives the answer to runtime permission requests.
 * If the answer is for the scan-and-pay camera request and the camera is still not granted, the
 * user is shown a toast. Other request codes go only to the base implementation.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Ellalia.Mobile.AppXF.Pages;
using Ellalia.Mobile.AppXF.ViewModels;
using MvvmCross.Binding.BindingContext;
using System;
using Xamarin.Forms.Platform.Android;

namespace Ellalia.Mobile.Droid.Activities
{
    [Activity(Label = "Scan QR Code",
        Theme = "@style/AppTheme",
        Name = "ellalia.mobile.droid.activities.QRCodeScannerActivity",
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class PayMemberActivity : BaseFragmentCachingActivity<PayMemberViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            this.SetContentView(Resource.Layout.cached_switch_activty_layout);

            var rootAppX = new PayMemberPage();

            Android.Support.V4.App.Fragment supportFragment = rootAppX.CreateSupportFragment(this);

            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.frame_container, supportFragment).Commit();

            var set = this.CreateBindingSet<PayMemberActivity, PayMemberViewModel>();
            set.Bind(rootAppX).For(v => v.BindingContext).To(vm => vm);
            set.Apply();
        }

        // The camera request made by this screen's view model (PermissionService) answers here.
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // The check reads the current state with CheckSelfPermission instead of grantResults,
            // so an empty result array from a cancelled request still shows the toast while the
            // camera is not granted.
            if (requestCode == (int)Enums.PermissionId.ScanAndPayCamera && this.CheckSelfPermission(Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
                MvvmCross.Mvx.IoCProvider.Resolve<AppXF.Services.IAlertService>().Toast(AppXF.Resources.AppResource.Error_NoCamera);
        }
    }
}
