/*
 * Displays a voucher's transactions by hosting the Xamarin.Forms VoucherTransactionsPage as a
 * support fragment and binding it to the VoucherTransactionsViewModel with MvvmCross.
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
    [Activity(Theme = "@style/AppTheme", Name = "ellalia.mobile.droid.activities.VoucherTransactionsActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class VoucherTransactionsActivity : BaseFragmentCachingActivity<VoucherTransactionsViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // SetContentView must come before the transaction, because contentFrameLayout, the
            // fragment's container, comes from this layout.
            SetContentView(Resource.Layout.FrameLayout);

            var transactionsPage = new VoucherTransactionsPage();
            var fragment = transactionsPage.CreateSupportFragment(this);

            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.contentFrameLayout, fragment).Commit();

            var set = this.CreateBindingSet<VoucherTransactionsActivity, VoucherTransactionsViewModel>();
            // The page is the bound view, and its BindingContext receives the activity's view
            // model.
            set.Bind(transactionsPage)
                .For(v => v.BindingContext)
                .To(vm => vm);
            set.Apply();
        }
    }
}
