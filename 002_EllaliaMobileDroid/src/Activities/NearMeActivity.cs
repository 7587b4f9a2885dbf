/*
 * Hosts the near-me page in a portrait activity and checks location access on every start. The
 * page is set up the same way as the other single-fragment activities: it is shown as a fragment
 * and the view model is bound as its context. When the fine-location permission is missing, a
 * dialog sends the user to the app's settings screen. Otherwise the GPS step runs, and its
 * activity result is passed on to the location service.
 */
using System;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using Ellalia.Mobile.AppXF.Pages;
using Ellalia.Mobile.AppXF.ViewModels;
using Ellalia.Mobile.Droid.Helpers;
using MvvmCross.Binding.BindingContext;
using Xamarin.Forms.Platform.Android;
using AppResource = Ellalia.Mobile.AppXF.Resources.AppResource;

namespace Ellalia.Mobile.Droid.Activities
{
    [Activity(Name = "ellalia.mobile.droid.activities.NearMeActivity", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class NearMeActivity : BaseFragmentCachingActivity<NearMeViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_single_fragment);

            var nearMePage = new NearMePage();
            var fragment = nearMePage.CreateSupportFragment(this);
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, fragment).Commit();
            
            var set = this.CreateBindingSet<NearMeActivity, NearMeViewModel>();
            set.Bind(nearMePage).For(v => v.BindingContext).To(vm => vm);
            set.Apply();
        }

        protected override void OnStart()
        {
            base.OnStart();
            // This runs in OnStart rather than OnCreate, so the check repeats when the user
            // returns from the settings screen.
            if(ContextCompat.CheckSelfPermission(this, Manifest.Permission.AccessFineLocation) != Android.Content.PM.Permission.Granted)
            {
                var builder = new AlertDialog.Builder(this);
                builder.SetTitle(AppResource.LocationPermissionIsRequired);
                builder.SetMessage(AppResource.PleaseGoToAppInfo);
                builder.SetPositiveButton(AppResource.EnablePermission, (senderAlert, args) =>
                {
                    // The "package:" URI opens this app's own details page, where the user grants
                    // the permission by hand. No runtime permission request is made here.
                    var intent = new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings, Android.Net.Uri.Parse("package:" + PackageName));
                    StartActivity(intent);
                });
                // The handler is empty, so Cancel only dismisses the dialog and location stays
                // unavailable until the next start.
                builder.SetNegativeButton(AppResource.Common_Cancel, (senderAlert, args) => { });
                builder.Show();
            }
            else
            {
                LocationHelper.TurnOnGPSAndroid(this);
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Only request code 0 is handled, and results for any other code are ignored.
            if (requestCode == 0)
            {
                // Passes true only when the result is Result.Ok. Any other result code reports
                // that GPS is unavailable.
                LocService.OnGPSAvailabilityChanged(resultCode == Result.Ok);
            }
        }
    }
}
