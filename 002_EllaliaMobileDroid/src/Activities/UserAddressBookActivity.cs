/*
 * Shows the Xamarin.Forms UserAddressBookPage as a support fragment in content_frame and sets its
 * BindingContext to the MvvmCross UserAddressBookViewModel through a binding set.
 */
using Android.App;

namespace Ellalia.Mobile.Droid.Activities
{
    using Android.Content.PM;
    using Android.OS;
    using Ellalia.Mobile.AppXF;
    using Ellalia.Mobile.AppXF.Pages;
    using MvvmCross.Binding.BindingContext;
    using Xamarin.Forms.Platform.Android;
    using Ellalia.Mobile.AppXF.ViewModels;

    [Activity(Name = "ellalia.mobile.droid.activities.UserAddressBookActivity", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/AppTheme")]
    public class UserAddressBookActivity : BaseFragmentCachingActivity<UserAddressBookViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            this.SetContentView(Resource.Layout.FrameLayout);
            var userAddressBookPage = new UserAddressBookPage();
            var userAddressBookFragment = userAddressBookPage.CreateSupportFragment(this);
            // Replace removes whatever fragment content_frame already holds before adding this
            // one.
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, userAddressBookFragment).Commit();

            // The binding targets the view model itself, so the Forms page's own bindings resolve
            // against UserAddressBookViewModel; it is applied after the fragment is committed.
            var bindingSet = this.CreateBindingSet<UserAddressBookActivity, UserAddressBookViewModel>();
            bindingSet.Bind(userAddressBookPage).For(v => v.BindingContext).To(vm => vm);
            bindingSet.Apply();
        }
    }
}
