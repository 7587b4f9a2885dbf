/*
 * Shows the offices list. OnCreate inflates the frame layout, converts the Xamarin.Forms
 * OfficesListPage into a support fragment, places it in contentFrameLayout and binds the page to
 * the OfficesListViewModel.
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
    [Activity(Theme = "@style/AppTheme", Name = "ellalia.mobile.droid.activities.OfficesListActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class OfficesListActivity : BaseFragmentCachingActivity<OfficesListViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.FrameLayout);

            var officesListPage = new OfficesListPage();
            var officesListFragment = officesListPage.CreateSupportFragment(this);

            // Replace removes any fragment already in contentFrameLayout before adding this one,
            // and Commit queues the transaction for the fragment manager to run.
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.contentFrameLayout, officesListFragment).Commit();

            var set = this.CreateBindingSet<OfficesListActivity, OfficesListViewModel>();
            set.Bind(officesListPage)
                .For(v => v.BindingContext)
                .To(vm => vm);
            set.Apply();
        }
    }
}
