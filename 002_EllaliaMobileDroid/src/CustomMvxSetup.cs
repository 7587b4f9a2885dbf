/*
 * Sets up MvvmCross on Android so that navigation is shown with Xamarin.Forms pages.
 * CreateViewPresenter reads FormsApplication, which starts Forms on first use. It then builds the
 * page presenter, registers both presenters in the IoC container, and sends the CloseToMain hint
 * to HandleCloseToMain, which brings the dashboard activity back to the front.
 * InitializeFirstChance registers the platform services.
 */
using Android.Content;
using System.Collections.Generic;
using System.Reflection;
using Android.OS;
using Ellalia.Mobile.AppXF;
using Ellalia.Mobile.AppXF.Services;
using Ellalia.Mobile.AppXF.ViewPresentationsHints;
using Ellalia.Mobile.Droid.Activities;
using Ellalia.Mobile.Droid.Services;
using MvvmCross;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Forms.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Presenters;
using Xamarin.Forms;
using MvvmCross.Forms.Presenters;
using MvvmCross.Droid.Support.V7.RecyclerView;
using System.Threading.Tasks;
using Ellalia.Mobile.Droid.Helpers;

namespace Ellalia.Mobile.Droid
{
    public class CustomMvxSetup : MvxAppCompatSetup<MvxApp>
    {
        /// <summary>
        /// Created once on the first read of FormsApplication and reused after that.
        /// </summary>
        private Application _formsApplication;

        public Application FormsApplication
        {
            get
            {
                // Forms.Init runs at most once per process. The cached Application below is
                // created separately, so each check stands on its own.
                if (!Forms.IsInitialized)
                {
                    // Xamarin.Forms needs SetFlags to be called before Forms.Init.
                    Forms.SetFlags("FastRenderers_Experimental"); 
                    // The current top activity is preferred as the Forms context. At early startup
                    // no activity may exist yet, so ApplicationContext is used instead.
                    Context activity = Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>()?.Activity;

                    if (activity == null)
                    {
                        activity = ApplicationContext;
                    }

                    var hostAssembly = activity.GetType().Assembly;
                    // The setup's ExecutableAssembly is used if it is set; otherwise the assembly
                    // that defines the context's type is used.
                    Forms.Init(activity, (Bundle) null, this.ExecutableAssembly ?? hostAssembly);
                }
                if (_formsApplication == null)
                {
                    _formsApplication = new Application();
                }

                // Application.Current is assigned again on every read, so reading this property
                // also makes the cached instance current again.
                Application.Current = _formsApplication;
                return _formsApplication;
            }
        }

        protected override IEnumerable<Assembly> AndroidViewAssemblies
        {
            get
            {
                // The MvxRecyclerView assembly is added to the base list so that its view types
                // can be looked up with the other Android view types.
                var assemblies = new List<Assembly>(base.AndroidViewAssemblies)
                {
                    typeof(MvxRecyclerView).Assembly
                };
                return assemblies;
            }
        }

        /// <summary>
        /// The page presenter is registered as a singleton so that other code can resolve the same
        /// instance.
        /// </summary>
        protected virtual IMvxFormsPagePresenter CreateFormsPagePresenter(IMvxFormsViewPresenter viewPresenter)
        {
            var formsPagePresenter = new MvxFormsPagePresenter(viewPresenter);
            Mvx.IoCProvider.RegisterSingleton<IMvxFormsPagePresenter>(formsPagePresenter);
            return formsPagePresenter;
        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            // Reading FormsApplication here is what starts Forms, before the presenter uses it.
            var presenter = new MvxFormsAndroidViewPresenter(GetViewAssemblies(), FormsApplication);
            Mvx.IoCProvider.RegisterSingleton<IMvxFormsViewPresenter>(presenter);

            presenter.FormsPagePresenter = CreateFormsPagePresenter(presenter);

            // The handler captures this presenter, so the hint is always handled against the
            // instance created here.
            presenter.AddPresentationHintHandler<CloseToMainPresentationHint>(hint => HandleCloseToMain(presenter, hint));

            return presenter;
        }

        /// <summary>
        /// Returns true only when the hint asks for CloseToMain and a presenter exists. A NewTask
        /// start is needed because the call uses the application context, not an activity. ClearTop
        /// removes activities above an existing DashboardActivity, and SingleTop reuses that
        /// instance instead of creating a new one.
        /// </summary>
        private Task<bool> HandleCloseToMain(MvxFormsAndroidViewPresenter presenter, CloseToMainPresentationHint arg)
        {
            if (!arg.CloseToMain)
                return Task.FromResult(false);
            if (presenter == null)
                return Task.FromResult(false);
            if (arg.CloseToMain)
            {
                var intent = new Intent(ApplicationContext, typeof(DashboardActivity));
                intent.SetFlags(ActivityFlags.ClearTop
                                | ActivityFlags.NewTask
                                | ActivityFlags.SingleTop);
                ApplicationContext.StartActivity(intent);
                return Task.FromResult(true);
            }

            return Task.FromResult(false);
        }

        protected override void InitializeFirstChance()
        {
            base.InitializeFirstChance();
            // Each resolve of the browser and permission services creates a new instance, while
            // DeviceLocaleService is one shared instance.
            Mvx.IoCProvider.RegisterType<IBrowserService, BrowserService>();
            Mvx.IoCProvider.RegisterSingleton<IDeviceLocale>(new DeviceLocaleService());
            Mvx.IoCProvider.RegisterType<IPermissionService, PermissionService>();
        }
    }
}
