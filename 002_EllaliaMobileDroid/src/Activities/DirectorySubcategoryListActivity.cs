/*
 * Displays directory subcategories by embedding the Xamarin.Forms DirectorySubcategoryListPage as
 * a support fragment and binding the page's BindingContext to the
 * DirectorySubcategoryListViewModel through an MvvmCross binding set.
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
    [Activity(Label = "Enter Account Details", Theme = "@style/AppTheme", Name = "ellalia.mobile.droid.activities.DirectorySubcategoryListActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class DirectorySubcategoryListActivity : BaseFragmentCachingActivity<DirectorySubcategoryListViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            // The base class OnCreate runs first, so its setup is complete before the layout and
            // page are created here.
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.FrameLayout);

            var directoriesPage = new DirectorySubcategoryListPage();
            var fragmentDirectories = directoriesPage.CreateSupportFragment(this);

            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.contentFrameLayout, fragmentDirectories).Commit();

            var set = this.CreateBindingSet<DirectorySubcategoryListActivity, DirectorySubcategoryListViewModel>();
            // The binding set is typed to this activity and its view model; Bind picks the Forms
            // page as the object whose BindingContext is updated.
            set.Bind(directoriesPage)
                .For(v => v.BindingContext)
                .To(vm => vm);
            set.Apply();
        }
    }
}
