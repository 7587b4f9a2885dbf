/*
 * Shows a directory detail screen by embedding the Xamarin.Forms DirectoryDetailPage as a fragment
 * bound to the DirectoryDetailViewModel. After the binding is applied, OnCreate also initialises
 * the PhotoBrowser platform with this activity.
 */
using Android.App;
using Android.OS;
using Ellalia.Mobile.AppXF.Pages;
using Ellalia.Mobile.AppXF.ViewModels;
using Android.Content.PM;
using Xamarin.Forms.Platform.Android;
using Stormlion.PhotoBrowser.Droid;
using MvvmCross.Binding.BindingContext;

namespace Ellalia.Mobile.Droid.Activities
{
    [Activity(Theme = "@style/AppTheme", Name = "ellalia.mobile.droid.activities.DirectoryDetailActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class DirectoryDetailActivity : BaseFragmentCachingActivity<DirectoryDetailViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.FrameLayout);

            var directoryDetailPage = new DirectoryDetailPage();
            var directoryDetailFragment = directoryDetailPage.CreateSupportFragment(this);

            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.contentFrameLayout, directoryDetailFragment).Commit();

            var set = this.CreateBindingSet<DirectoryDetailActivity, DirectoryDetailViewModel>();
            set.Bind(directoryDetailPage)
                .For(v => v.BindingContext)
                .To(vm => vm);
            set.Apply();

            // Platform.Init receives this activity as its context and runs last, only after the
            // fragment is placed and the page is bound.
            Platform.Init(this);
        }
    }
}
