/*
 * Shows the main directory categories by hosting the Xamarin.Forms DirectoryMainCategoryListPage
 * as a fragment bound to its view model. Each time the activity starts, it also checks fine
 * location permission. When the permission is missing, a dialog offers to open the app's system
 * settings page so the user can grant it. When it is granted, LocationHelper.TurnOnGPSAndroid is
 * called with this activity.
 */
using Android.App;
using Android.OS;
using Ellalia.Mobile.AppXF.Pages;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.ViewModels;
using Ellalia.Mobile.Droid.Helpers;
using Android.Content.PM;
using Android.Content;
using Xamarin.Forms.Platform.Android;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using MvvmCross.Binding.BindingContext;

namespace Ellalia.Mobile.Droid.Activities
{
    [Activity(Theme = "@style/AppTheme", Name = "ellalia.mobile.droid.activities.DirectoriesActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class DirectoryMainCategoryListActivity : BaseFragmentCachingActivity<DirectoryMainCategoryListViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.FrameLayout);

            var directoriesPage = new DirectoryMainCategoryListPage();
            var fragmentDirectories = directoriesPage.CreateSupportFragment(this);

            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.contentFrameLayout, fragmentDirectories).Commit();

            var set = this.CreateBindingSet<DirectoryMainCategoryListActivity, DirectoryMainCategoryListViewModel>();
            set.Bind(directoriesPage)
                .For(v => v.BindingContext)
                .To(vm => vm);
            set.Apply();
        }

        /// <summary>
        /// OnStart runs on every return to the foreground, not just after OnCreate, so the
        /// permission check and dialog repeat each time the user comes back without granting it.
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
                    // The package: URI built from this app's PackageName makes the settings intent
                    // open this app's own details page, where its permissions can be changed.
                    var intent = new Intent(
                        Android.Provider.Settings.ActionApplicationDetailsSettings,
                        Android.Net.Uri.Parse("package:" + PackageName));

                    StartActivity(intent);
                });

                // The cancel handler is empty, so the dialog just closes and the screen carries on
                // without location permission.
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
