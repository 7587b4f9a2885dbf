/*
 * Hosts the Xamarin.Forms DirectoryListingListPage as a support fragment in this activity and
 * binds it to the DirectoryListingListViewModel, so the list page reads its data from that view
 * model.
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
    /// <summary>
    /// Label sets the title Android shows for this activity, and the screen is locked to portrait.
    /// </summary>
    [Activity(Label = "Directory List", Theme = "@style/AppTheme", Name = "ellalia.mobile.droid.activities.DirectoryListingListActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class DirectoryListingListActivity : BaseFragmentCachingActivity<DirectoryListingListViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.FrameLayout);

            var directoriesPage = new DirectoryListingListPage();
            var fragmentDirectories = directoriesPage.CreateSupportFragment(this);

            // Replace swaps out whatever fragment sits in contentFrameLayout, and Commit schedules
            // the change rather than running it at once.
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.contentFrameLayout, fragmentDirectories).Commit();

            var set = this.CreateBindingSet<DirectoryListingListActivity, DirectoryListingListViewModel>();
            set.Bind(directoriesPage)
                .For(v => v.BindingContext)
                .To(vm => vm);
            set.Apply();
        }
    }
}
