/*
 * Shows the Xamarin.Forms BRewardsPage inside an Android activity: OnCreate turns the page into a
 * support fragment in content_frame, then binds the page's BindingContext to the MvvmCross
 * BRewardsViewModel. The back key is routed to that view model.
 */
using Android.App;

namespace Ellalia.Mobile.Droid.Activities
{
    using Android.Content.PM;
    using Android.OS;
    using Android.Support.Design.Widget;
    using Ellalia.Mobile.AppXF.Pages;
    using Ellalia.Mobile.AppXF.ViewModels;
    using MvvmCross.Binding.BindingContext;
    using Xamarin.Forms.Platform.Android;

    [Activity(Label = "Enter Account Details", Name = "ellalia.mobile.droid.activities.BRewardsActivity", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/AppTheme")]
    public class BRewardsActivity : BaseFragmentCachingActivity<BRewardsViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            this.SetContentView(Resource.Layout.FrameLayout);
            var bRewardsPage = new BRewardsPage();
            var bRewardsFragment = bRewardsPage.CreateSupportFragment(this);
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, bRewardsFragment).Commit();

            var bindingSet = this.CreateBindingSet<BRewardsActivity, BRewardsViewModel>();
            bindingSet.Bind(bRewardsPage).For(v => v.BindingContext).To(vm => vm);
            bindingSet.Apply();
        }

        public override void OnBackPressed()
        {
            // Base back handling is never called, so the view model decides what back does; with
            // no BRewardsViewModel in the binding context the key does nothing.
            if (BindingContext.DataContext is BRewardsViewModel vm)
            {
                vm.MainMenuButtonPressed("back");
            }
        }
    }
}
