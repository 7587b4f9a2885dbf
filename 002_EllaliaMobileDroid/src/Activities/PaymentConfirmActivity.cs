/*
 * Presents the payment confirmation screen by embedding the Xamarin.Forms PaymentConfirmPage as a
 * support fragment in this activity's frame container. OnCreate then binds the page's
 * BindingContext to PaymentConfirmViewModel. The values the page displays therefore come from that
 * view model.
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
        Name = "ellalia.mobile.droid.activities.PaymentConfirmActivity",
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class PaymentConfirmActivity : BaseFragmentCachingActivity<PaymentConfirmViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            this.SetContentView(Resource.Layout.cached_switch_activty_layout);

            var rootAppX = new PaymentConfirmPage();

            Android.Support.V4.App.Fragment supportFragment = rootAppX.CreateSupportFragment(this);

            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.frame_container, supportFragment).Commit();

            var set = this.CreateBindingSet<PaymentConfirmActivity, PaymentConfirmViewModel>();
            // For(v => v.BindingContext) targets the Forms page's BindingContext. To(vm => vm)
            // passes the whole view model instead of one property.
            set.Bind(rootAppX).For(v => v.BindingContext).To(vm => vm);
            set.Apply();
        }
    }
}
