/*
 * Hosts the statement page as a Xamarin.Forms page inside a native Android activity. The page is
 * turned into a support fragment, placed into the single-fragment layout, and then bound through
 * MvvmCross so that the activity's view model becomes the page's binding context.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Ellalia.Mobile.AppXF.ViewModels;
using Android.Graphics;
using Ellalia.Mobile.AppXF.Pages;
using Xamarin.Forms.Platform.Android;
using MvvmCross.Binding.BindingContext;
using AppResource = Ellalia.Mobile.AppXF.Resources.AppResource;

namespace Ellalia.Mobile.Droid.Activities
{
    [Activity(Name = "ellalia.mobile.droid.activities.MyStatementActivity", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MyStatementActivity : BaseFragmentCachingActivity<MyStatementViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_single_fragment);

            var myStatementPage = new MyStatementPage();
            // Converting the Forms page to a fragment lets the native fragment manager host it.
            var fragment = myStatementPage.CreateSupportFragment(this);
            // This must come after SetContentView, because content_frame only exists once that
            // layout is inflated.
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, fragment).Commit();
            
            var set = this.CreateBindingSet<MyStatementActivity, MyStatementViewModel>();
            // Binds the whole view model object, not one property, as the page's BindingContext.
            set.Bind(myStatementPage).For(v => v.BindingContext).To(vm => vm);
            set.Apply();
        }
    }
}
