/*
 * Hosts the Xamarin.Forms DirectoriesMapPage in a native activity: the page becomes a support
 * fragment inside the shared frame layout and is bound to the DirectoriesMapViewModel with
 * MvvmCross.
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
    [Activity(Theme = "@style/AppTheme", Name = "ellalia.mobile.droid.activities.DirectoriesMapActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class DirectoriesMapActivity : BaseFragmentCachingActivity<DirectoriesMapViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.FrameLayout);

            var directoriesPage = new DirectoriesMapPage();
            // CreateSupportFragment wraps the Forms page as an Android support fragment tied to
            // this activity, which is the kind of object SupportFragmentManager can place in the
            // layout.
            var fragmentDirectories = directoriesPage.CreateSupportFragment(this);

            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.contentFrameLayout, fragmentDirectories).Commit();

            var set = this.CreateBindingSet<DirectoriesMapActivity, DirectoriesMapViewModel>();
            set.Bind(directoriesPage)
                .For(v => v.BindingContext)
                .To(vm => vm);
            set.Apply();
        }
    }
}
