/*
 * Hosts the Xamarin.Forms EducationListPage inside this activity as a support fragment and makes
 * the EducationListViewModel its BindingContext via MvvmCross. It follows the same sequence as the
 * other fragment-hosting activities: create the page, place it, then bind it.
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
    [Activity(Label = "Enter Account Details", Theme = "@style/AppTheme", Name = "ellalia.mobile.droid.activities.EducationListActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class EducationListActivity : BaseFragmentCachingActivity<EducationListViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.FrameLayout);

            var educationListPage = new EducationListPage();
            var educationListFragment = educationListPage.CreateSupportFragment(this);

            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.contentFrameLayout, educationListFragment).Commit();

            var set = this.CreateBindingSet<EducationListActivity, EducationListViewModel>();
            set.Bind(educationListPage)
                .For(v => v.BindingContext)
                .To(vm => vm);
            // Without Apply, the binding set only records the binding, and the page would stay
            // without a BindingContext.
            set.Apply();
        }
    }
}
