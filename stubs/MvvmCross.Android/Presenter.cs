// Stand-in for MvvmCross.Forms' Android presenter (not served here): shows a view model by starting the activity made for it, closes it by finishing that activity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Forms.Presenters;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Xamarin.Forms;
using Activity = Android.App.Activity;
using ActivityFlags = Android.Content.ActivityFlags;
using AndroidApplication = Android.App.Application;
using Context = Android.Content.Context;
using Intent = Android.Content.Intent;

namespace MvvmCross.Platforms.Android.Presenters
{
    public interface IMvxAndroidViewPresenter : IMvxViewPresenter
    {
    }
}

namespace MvvmCross.Forms.Platforms.Android.Presenters
{
    public class MvxFormsAndroidViewPresenter : MvxViewPresenter, IMvxAndroidViewPresenter, IMvxFormsViewPresenter
    {
        private readonly Lazy<Dictionary<Type, Type>> _activities;

        public MvxFormsAndroidViewPresenter(IEnumerable<Assembly> viewAssemblies, Application formsApplication)
        {
            var assemblies = viewAssemblies.Distinct().ToList();
            _activities = new Lazy<Dictionary<Type, Type>>(() => FindActivities(assemblies));
            FormsApplication = formsApplication;
        }

        public Application FormsApplication { get; }

        public IMvxFormsPagePresenter FormsPagePresenter { get; set; }

        // Starts the activity from the top one (the application's context when there is none);
        // the phone queues the start on its main thread.
        public override Task<bool> Show(MvxViewModelRequest request)
        {
            // Every view model is shown by starting an activity, and FormsPagePresenter is never
            // used, unlike the MvvmCross Forms presenter, which hands Forms pages to its page
            // presenter to show inside the Forms activity.
            if (!_activities.Value.TryGetValue(request.ViewModelType, out var activityType))
                throw new InvalidOperationException($"No activity shows {request.ViewModelType.Name}");
            Context context = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity ?? AndroidApplication.Context;
            var intent = new Intent(context, activityType);
            if (!(context is Activity))
                intent.AddFlags(ActivityFlags.NewTask);
            if (request.ViewModelInstance != null)
                MvxViewModelHandOver.Put(intent, request.ViewModelInstance);
            context.StartActivity(intent);
            return Task.FromResult(true);
        }

        public override Task<bool> Close(IMvxViewModel viewModel)
        {
            var activity = AndroidApplication.ActivityStack.LastOrDefault(a => (a as IMvxBindingContextOwner)?.BindingContext.DataContext == viewModel);
            activity?.Finish();
            return Task.FromResult(activity != null);
        }

        // Each activity class whose base is MvxAppCompatActivity<TViewModel>, by TViewModel.
        private static Dictionary<Type, Type> FindActivities(IEnumerable<Assembly> assemblies)
        {
            var activities = new Dictionary<Type, Type>();
            foreach (var type in assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.IsAbstract && !t.ContainsGenericParameters))
            {
                for (var baseType = type.BaseType; baseType != null; baseType = baseType.BaseType)
                {
                    if (baseType.IsGenericType && baseType.GetGenericTypeDefinition() == typeof(MvxAppCompatActivity<>))
                    {
                        activities[baseType.GetGenericArguments()[0]] = type;
                        break;
                    }
                }
            }
            return activities;
        }
    }
}
