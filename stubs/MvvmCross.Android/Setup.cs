// Stand-in for MvvmCross' Android start (not served here): the setup, the application base, the splash screen that runs the setup, and the top activity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Xamarin.Essentials;
using Activity = Android.App.Activity;
using AndroidApplication = Android.App.Application;
using AppCompatActivity = Android.Support.V7.App.AppCompatActivity;
using Bundle = Android.OS.Bundle;
using Context = Android.Content.Context;
using JniHandleOwnership = Android.Runtime.JniHandleOwnership;

namespace MvvmCross.Platforms.Android
{
    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
    }

    internal sealed class MvxAndroidCurrentTopActivity : IMvxAndroidCurrentTopActivity
    {
        public Activity Activity => AndroidApplication.TopActivity;
    }
}

namespace MvvmCross.Droid.Support.V7.AppCompat
{
    public abstract class MvxAppCompatSetup<TApplication> where TApplication : class, IMvxApplication, new()
    {
        private static readonly object _instanceLock = new object();
        private static Func<MvxAppCompatSetup<TApplication>> _create;
        private static MvxAppCompatSetup<TApplication> _instance;
        private readonly object _lock = new object();
        private bool _initialized;

        // A new application (a new process) registers a new setup; the splash screen runs it.
        internal static void Register(Func<MvxAppCompatSetup<TApplication>> create)
        {
            lock (_instanceLock)
            {
                _create = create;
                _instance = null;
            }
        }

        internal static MvxAppCompatSetup<TApplication> Instance(Func<MvxAppCompatSetup<TApplication>> fallback)
        {
            lock (_instanceLock)
                return _instance ??= (_create ?? fallback)();
        }

        public Context ApplicationContext => AndroidApplication.Context;

        public Assembly ExecutableAssembly => GetType().Assembly;

        public IEnumerable<Assembly> GetViewAssemblies() => new[] { ExecutableAssembly }.Concat(AndroidViewAssemblies).Distinct().ToList();

        protected virtual IEnumerable<Assembly> AndroidViewAssemblies => new[] { typeof(global::Android.Views.View).Assembly };

        protected virtual void InitializeFirstChance()
        {
        }

        protected abstract IMvxAndroidViewPresenter CreateViewPresenter();

        // Runs the whole setup once: a fresh container, the app's first registrations, the top
        // activity, the presenter, the messenger, the app, navigation, then the app's Initialize.
        public void EnsureInitialized()
        {
            lock (_lock)
            {
                if (_initialized)
                    return;
                var ioc = MvxIoCProvider.Initialize();
                InitializeFirstChance();
                ioc.RegisterSingleton<IMvxAndroidCurrentTopActivity>(new MvxAndroidCurrentTopActivity());
                var presenter = CreateViewPresenter();
                ioc.RegisterSingleton<IMvxViewPresenter>(presenter);
                ioc.RegisterSingleton<IMvxAndroidViewPresenter>(presenter);
                ioc.RegisterSingleton<IMvxMessenger>(new MvxMessenger());
                var app = ioc.IoCConstruct<TApplication>();
                ioc.RegisterSingleton<IMvxApplication>(app);
                ioc.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService());
                // Only the services registered above exist after this setup: no plugins, binding
                // builder or value converters are set up, unlike the full MvvmCross setup, which
                // prepares these before the app starts.
                app.Initialize();
                _initialized = true;
            }
        }
    }

    public abstract class MvxAppCompatApplication<TMvxAndroidSetup, TApplication> : AndroidApplication
        where TMvxAndroidSetup : MvxAppCompatSetup<TApplication>, new()
        where TApplication : class, IMvxApplication, new()
    {
        protected MvxAppCompatApplication()
        {
            MvxAppCompatSetup<TApplication>.Register(() => new TMvxAndroidSetup());
        }

        protected MvxAppCompatApplication(IntPtr javaReference, JniHandleOwnership transfer)
            : this()
        {
        }
    }

    // Runs the setup off the main thread, then starts the app (IMvxAppStart) on it.
    public abstract class MvxSplashScreenAppCompatActivity<TMvxAndroidSetup, TApplication> : AppCompatActivity
        where TMvxAndroidSetup : MvxAppCompatSetup<TApplication>, new()
        where TApplication : class, IMvxApplication, new()
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            var setup = MvxAppCompatSetup<TApplication>.Instance(() => new TMvxAndroidSetup());
            Task.Run(setup.EnsureInitialized).ContinueWith(t =>
            {
                if (t.IsFaulted)
                    Console.Error.WriteLine($"MvvmCross setup failed: {t.Exception.GetBaseException()}");
                else
                    MainThread.BeginInvokeOnMainThread(InitializationComplete);
            });
        }

        protected virtual void InitializationComplete() => Mvx.IoCProvider.Resolve<IMvxAppStart>().Start();
    }
}
