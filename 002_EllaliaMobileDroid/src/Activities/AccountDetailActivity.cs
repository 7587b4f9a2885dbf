/*
 * Shows the account detail screen by embedding the Xamarin.Forms AccountDetailPage as a fragment
 * in this activity and giving it the AccountDetailViewModel as its BindingContext through an
 * MvvmCross binding set.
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
    [Activity(Theme = "@style/AppTheme", Name = "ellalia.mobile.droid.activities.AccountDetailActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AccountDetailActivity : BaseFragmentCachingActivity<AccountDetailViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.FrameLayout);

            var accountDetailPage = new AccountDetailPage();
            var accountDetailFragment = accountDetailPage.CreateSupportFragment(this);

            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.contentFrameLayout, accountDetailFragment).Commit();

            var set = this.CreateBindingSet<AccountDetailActivity, AccountDetailViewModel>();
            // Binding to vm itself, not to one of its properties, makes the whole view model the
            // page's BindingContext.
            set.Bind(accountDetailPage)
                .For(v => v.BindingContext)
                .To(vm => vm);
            set.Apply();
        }
    }
}
