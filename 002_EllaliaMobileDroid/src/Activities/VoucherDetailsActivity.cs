/*
 * Shows a voucher's details by embedding the Xamarin.Forms VoucherDetailsPage as a fragment bound
 * to the VoucherDetailsViewModel. It then initialises the PhotoBrowser platform with this
 * activity, as DirectoryDetailActivity does.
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
    [Activity(Theme = "@style/AppTheme", Name = "ellalia.mobile.droid.activities.VoucherDetailsActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class VoucherDetailsActivity : BaseFragmentCachingActivity<VoucherDetailsViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.FrameLayout);

            var voucherDetailsPage = new VoucherDetailsPage();
            var voucherDetailsFragment = voucherDetailsPage.CreateSupportFragment(this);

            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.contentFrameLayout, voucherDetailsFragment).Commit();

            var set = this.CreateBindingSet<VoucherDetailsActivity, VoucherDetailsViewModel>();
            set.Bind(voucherDetailsPage)
                .For(v => v.BindingContext)
                .To(vm => vm);
            set.Apply();

            // Platform.Init takes this activity and is called last in OnCreate, after Commit has
            // been called and the page is bound.
            Platform.Init(this);
        }
    }
}
