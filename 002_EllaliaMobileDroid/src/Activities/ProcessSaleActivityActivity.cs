/*
 * Shows the process-sale screen: OnCreate builds the Xamarin.Forms ProcessSalePage and wraps it as
 * a support fragment. It commits the fragment into the layout's frame container. The page's
 * BindingContext is then bound to the activity's ProcessSaleViewModel.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Ellalia.Mobile.AppXF.Pages;
using Ellalia.Mobile.AppXF.ViewModels;
using MvvmCross.Binding.BindingContext;
using System;
using Xamarin.Forms.Platform.Android;

namespace Ellalia.Mobile.Droid.Activities
{
    [Activity(Label = "Enter Account Details",
        Theme = "@style/AppTheme",
        Name = "ellalia.mobile.droid.activities.ProcessSaleActivityActivity",
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ProcessSaleActivityActivity : BaseFragmentCachingActivity<ProcessSaleViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            this.SetContentView(Resource.Layout.cached_switch_activty_layout);

            var rootAppX = new ProcessSalePage();

            Android.Support.V4.App.Fragment supportFragment = rootAppX.CreateSupportFragment(this);

            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.frame_container, supportFragment).Commit();

            // The set's generic arguments match the base class's view model type, so the binding
            // source is this activity's ProcessSaleViewModel.
            var set = this.CreateBindingSet<ProcessSaleActivityActivity, ProcessSaleViewModel>();
            set.Bind(rootAppX).For(v => v.BindingContext).To(vm => vm);
            set.Apply();
        }
    }
}
