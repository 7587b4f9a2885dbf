// Stand-in for the Android phone (not served here): starts the installed app as the launcher does and reports the screen on top.
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Android.App.Application;

namespace AndroidHost
{
    public static class Phone
    {
        public const string AppAssembly = "Ellalia.Mobile.Droid";

        // A new process: the previous run's activities close, the [Application] class is created
        // and its OnCreate runs, then the MainLauncher activity starts. Returns the first screen
        // (the activity on top once the launcher has gone), started and resumed.
        public static Activity Start(TimeSpan timeout)
        {
            var types = Assembly.Load(AppAssembly).GetTypes();
            var applicationType = types.Single(t => t.IsDefined(typeof(ApplicationAttribute), false));
            var launcherType = types.Single(t => t.GetCustomAttribute<ActivityAttribute>(false)?.MainLauncher == true);

            OnMain(() =>
            {
                foreach (var activity in Application.ActivityStack.Reverse())
                    activity.Finish();
                return true;
            }, timeout);
            OnMain(() =>
            {
                var application = (Application)Activator.CreateInstance(applicationType);
                application.OnCreate();
                application.StartActivity(new Intent(application, launcherType).AddFlags(ActivityFlags.NewTask));
                return true;
            }, timeout);
            return WaitForTop(a => a.GetType() != launcherType, timeout);
        }

        // Waits until the activity on top meets the condition. It is checked on the main thread
        // between queued work, so the activity has run its start or return to the screen.
        public static Activity WaitForTop(Func<Activity, bool> condition, TimeSpan timeout)
        {
            var deadline = DateTime.UtcNow + timeout;
            while (true)
            {
                var top = OnMain(() => Application.TopActivity is Activity a && !a.IsFinishing && condition(a) ? a : null, timeout);
                if (top != null)
                    return top;
                if (DateTime.UtcNow >= deadline)
                    throw new TimeoutException($"After {timeout.TotalSeconds}s the activity on top is {Application.TopActivity?.GetType().Name ?? "none"}");
                Thread.Sleep(50);
            }
        }

        // The Forms page the activity shows in its fragment.
        public static Page PageOf(Activity activity)
            => (activity as FragmentActivity)?.SupportFragmentManager.Fragments.OfType<EmbeddedSupportFragment>().FirstOrDefault()?.Page;

        private static T OnMain<T>(Func<T> action, TimeSpan timeout)
        {
            var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    result.SetResult(action());
                }
                catch (Exception e)
                {
                    result.SetException(e);
                }
            });
            if (!result.Task.Wait(timeout))
                throw new TimeoutException($"The main thread stayed busy for {timeout.TotalSeconds}s");
            return result.Task.Result;
        }
    }
}
