/*
 * Displays the countries list by hosting the Xamarin.Forms CountriesListPage as a support fragment
 * and wiring its BindingContext to the CountriesListViewModel. The steps run in order: base setup,
 * layout, fragment transaction, then the binding set.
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
    [Activity(Theme = "@style/AppTheme", Name = "ellalia.mobile.droid.activities.CountriesListActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class CountriesListActivity : BaseFragmentCachingActivity<CountriesListViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.FrameLayout);

            var countriesListPage = new CountriesListPage();
            var fragment = countriesListPage.CreateSupportFragment(this);

            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.contentFrameLayout, fragment).Commit();

            var set = this.CreateBindingSet<CountriesListActivity, CountriesListViewModel>();
            set.Bind(countriesListPage)
                .For(v => v.BindingContext)
                .To(vm => vm);
            // Apply activates the bindings declared above; until it runs, the page has no view
            // model to read.
            set.Apply();
        }
    }
}
