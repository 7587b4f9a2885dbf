/*
 * Presents the settings screen by hosting the Xamarin.Forms SettingsPage as a fragment in this
 * portrait-locked activity, with the SettingsViewModel as the page's BindingContext.
 */
using Android.App;
using Android.OS;
using Ellalia.Mobile.AppXF.Pages;
using Ellalia.Mobile.AppXF.ViewModels;
using Android.Content.PM;
using Xamarin.Forms.Platform.Android;
using MvvmCross.Binding.BindingContext;

namespace Ellalia.Mobile.Droid.Activities
{
    [Activity(Theme = "@style/AppTheme", Name = "ellalia.mobile.droid.activities.SettingsActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SettingsActivity : BaseFragmentCachingActivity<SettingsViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.FrameLayout);

            var settingsPage = new SettingsPage();
            var settingsFragment = settingsPage.CreateSupportFragment(this);

            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.contentFrameLayout, settingsFragment).Commit();

            var set = this.CreateBindingSet<SettingsActivity, SettingsViewModel>();
            // The view model itself, not one of its properties, becomes the BindingContext, so the
            // page's own bindings resolve against SettingsViewModel.
            set.Bind(settingsPage)
            .For(v => v.BindingContext)
            .To(vm => vm);
            set.Apply();
        }
    }
}
