/*
 * Hosts the Xamarin.Forms AboutAppPage inside a native Android activity. OnCreate inflates a frame
 * layout, turns the page into a support fragment placed in that frame, and then binds the page to
 * the activity's AboutAppViewModel.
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
    [Activity(Theme = "@style/AppTheme", Name = "ellalia.mobile.droid.activities.AboutAppActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AboutAppActivity : BaseFragmentCachingActivity<AboutAppViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The layout must be set before the fragment transaction, because Replace targets
            // contentFrameLayout, which exists only once this layout is inflated.
            SetContentView(Resource.Layout.FrameLayout);

            var aboutAppPage = new AboutAppPage();
            var aboutAppFragment = aboutAppPage.CreateSupportFragment(this);

            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.contentFrameLayout, aboutAppFragment).Commit();

            var set = this.CreateBindingSet<AboutAppActivity, AboutAppViewModel>();
            set.Bind(aboutAppPage)
                .For(v => v.BindingContext)
                .To(vm => vm);
            set.Apply();
        }
    }
}
