/*
 * Shows the vouchers list by hosting the Xamarin.Forms VouchersPage as a fragment bound to the
 * VouchersViewModel. OnStart then checks location permission on each start. Without fine location
 * permission, it shows a dialog whose positive button opens this app's details in system settings
 * and whose negative button does nothing. With permission, it calls
 * LocationHelper.TurnOnGPSAndroid.
 */
using Android.App;
using Android.OS;
using Ellalia.Mobile.AppXF.Pages;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.ViewModels;
using Ellalia.Mobile.Droid.Helpers;
using Android.Content.PM;
using Xamarin.Forms.Platform.Android;
using Android.Content;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using MvvmCross.Binding.BindingContext;

namespace Ellalia.Mobile.Droid.Activities
{
    [Activity(Theme = "@style/AppTheme", Name = "ellalia.mobile.droid.activities.VouchersActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class VouchersActivity : BaseFragmentCachingActivity<VouchersViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.FrameLayout);

            var myVouchersPage = new VouchersPage();
            var fragment = myVouchersPage.CreateSupportFragment(this);

            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.contentFrameLayout, fragment).Commit();

            var set = this.CreateBindingSet<VouchersActivity, VouchersViewModel>();
            set.Bind(myVouchersPage)
                .For(v => v.BindingContext)
                .To(vm => vm);
            set.Apply();
        }

        /// <summary>
        /// Because the check is in OnStart, it runs again when the user returns from the settings
        /// screen, so a permission granted there leads straight to the LocationHelper branch.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            // Check the permission is enbled or not
            if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation) != Permission.Granted)
            {
                var alert = new AlertDialog.Builder(this);
                alert.SetTitle(AppResource.LocationPermissionIsRequired);
                alert.SetMessage(AppResource.PleaseGoToAppInfo);

                alert.SetPositiveButton(AppResource.EnablePermission, (senderAlert, args) =>
                {
                    var intent = new Intent(
                        Android.Provider.Settings.ActionApplicationDetailsSettings,
                        Android.Net.Uri.Parse("package:" + PackageName));

                    StartActivity(intent);
                });

                alert.SetNegativeButton(AppResource.Common_Cancel, (senderAlert, args) =>
                {
                });


                Dialog dialog = alert.Create();
                dialog.Show();
            }
            else
            {
                LocationHelper.TurnOnGPSAndroid(this);
            }
        }
    }
}
