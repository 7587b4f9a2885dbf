// Stand-in for MvvmCross.Droid.Support (not served here): the activity that shows a view model, and the RecyclerView type.
using System;
using System.Collections.Concurrent;
using MvvmCross.Binding.BindingContext;
using MvvmCross.ViewModels;
using AppCompatActivity = Android.Support.V7.App.AppCompatActivity;
using Bundle = Android.OS.Bundle;
using Intent = Android.Content.Intent;

namespace MvvmCross.Droid.Support.V7.AppCompat
{
    // The view model a navigation prepared, handed to the activity it starts under an intent extra.
    internal static class MvxViewModelHandOver
    {
        private const string Extra = "MvxViewModelRequest";
        private static readonly ConcurrentDictionary<string, IMvxViewModel> _pending = new ConcurrentDictionary<string, IMvxViewModel>();

        internal static void Put(Intent intent, IMvxViewModel viewModel)
        {
            var key = Guid.NewGuid().ToString("N");
            _pending[key] = viewModel;
            intent.PutExtra(Extra, key);
        }

        internal static IMvxViewModel Take(Intent intent)
        {
            var key = intent?.GetStringExtra(Extra);
            return key != null && _pending.TryRemove(key, out var viewModel) ? viewModel : null;
        }
    }

    public class MvxAppCompatActivity<TViewModel> : AppCompatActivity, IMvxBindingContextOwner where TViewModel : class, IMvxViewModel
    {
        public IMvxBindingContext BindingContext { get; set; } = new MvxBindingContext();

        public TViewModel ViewModel
        {
            get => BindingContext.DataContext as TViewModel;
            set => BindingContext.DataContext = value;
        }

        // Shows the view model the navigation handed over, or one built as a navigation builds it.
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            var viewModel = MvxViewModelHandOver.Take(Intent) as TViewModel;
            if (viewModel == null)
            {
                viewModel = Mvx.IoCProvider.IoCConstruct<TViewModel>();
                viewModel.Start();
                viewModel.Prepare();
                viewModel.InitializeTask = viewModel.Initialize();
            }
            ViewModel = viewModel;
            viewModel.ViewCreated();
        }

        protected override void OnStart()
        {
            base.OnStart();
            ViewModel?.ViewAppearing();
        }

        protected override void OnResume()
        {
            base.OnResume();
            ViewModel?.ViewAppeared();
        }

        protected override void OnPause()
        {
            ViewModel?.ViewDisappearing();
            base.OnPause();
        }

        protected override void OnStop()
        {
            ViewModel?.ViewDisappeared();
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            ViewModel?.ViewDestroy(IsFinishing);
            base.OnDestroy();
        }
    }
}

namespace MvvmCross.Droid.Support.V7.RecyclerView
{
    // Only its assembly is read (one of the setup's view assemblies).
    public class MvxRecyclerView : global::Android.Views.View
    {
    }
}
