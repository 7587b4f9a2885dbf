// Stand-in for MvvmCross (not served here): MvxApplication and MvxAppStart.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.IoC;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
    public interface IMvxApplication
    {
        void Initialize();
    }

    public class MvxApplication : IMvxApplication
    {
        public virtual void Initialize()
        {
        }

        // Non-abstract classes of the app's own assembly with a public constructor.
        protected IEnumerable<Type> CreatableTypes()
            => GetType().Assembly.GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructors().Length > 0);

        // Builds the app start now, with constructor injection, and registers it as IMvxAppStart.
        protected void RegisterCustomAppStart<TMvxAppStart>() where TMvxAppStart : class, IMvxAppStart
        {
            Mvx.IoCProvider.RegisterSingleton<IMvxAppStart>(Mvx.IoCProvider.IoCConstruct<TMvxAppStart>());
        }
    }

    public interface IMvxAppStart
    {
        bool IsStarted { get; }
        void Start(object hint = null);
        Task StartAsync(object hint = null);
        void ResetStart();
    }

    public abstract class MvxAppStart : IMvxAppStart
    {
        protected readonly IMvxNavigationService NavigationService;
        private int _isStarted;

        protected MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        public bool IsStarted => Volatile.Read(ref _isStarted) == 1;

        // Fire and forget; a failure is written to the error output.
        public void Start(object hint = null)
        {
            StartAsync(hint).ContinueWith(t => Console.Error.WriteLine($"App start failed: {t.Exception}"),
                TaskContinuationOptions.OnlyOnFaulted);
        }

        // Runs once until ResetStart.
        public async Task StartAsync(object hint = null)
        {
            if (Interlocked.CompareExchange(ref _isStarted, 1, 0) == 0)
                await NavigateToFirstViewModel(hint);
        }

        public virtual void ResetStart()
        {
            Volatile.Write(ref _isStarted, 0);
        }

        protected virtual Task NavigateToFirstViewModel(object hint = null) => Task.CompletedTask;
    }
}
