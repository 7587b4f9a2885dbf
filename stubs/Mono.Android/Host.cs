// Stand-in for Mono.Android (not served here): the phone's activity manager, permission answers and browser.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Xamarin.Essentials;

namespace Android.App
{
    internal static class Host
    {
        internal const string BrowserPackage = "com.android.chrome";

        // Bottom first; changed on the main thread only.
        private static readonly List<Activity> _stack = new List<Activity>();

        internal static IReadOnlyList<Activity> Stack
        {
            get
            {
                lock (_stack)
                    return _stack.ToArray();
            }
        }

        internal static Activity Top
        {
            get
            {
                lock (_stack)
                    return _stack.LastOrDefault();
            }
        }

        // Queues the action on the main thread behind what is already queued, also when called there.
        internal static void Post(Action action)
        {
            if (MainThread.IsMainThread && SynchronizationContext.Current != null)
                SynchronizationContext.Current.Post(_ => action(), null);
            else
                MainThread.BeginInvokeOnMainThread(action);
        }

        internal static bool IsDenied(string permission)
        {
            lock (Application.DeniedPermissions)
                return Application.DeniedPermissions.Contains(permission);
        }

        internal static bool IsWebView(Intent intent)
        {
            var scheme = intent.Data?.Scheme;
            return intent.Action == Intent.ActionView && (scheme == "http" || scheme == "https");
        }

        // The intent's class, or the app activity whose [IntentFilter] takes its action and data.
        internal static Type FindActivity(Intent intent)
        {
            if (intent.ActivityType != null)
                return intent.ActivityType;
            if (intent.Action == null)
                return null;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (var type in types.Where(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract))
                {
                    if (type.GetCustomAttributes<IntentFilterAttribute>(false).Any(f => Takes(f, intent)))
                        return type;
                }
            }
            return null;
        }

        private static bool Takes(IntentFilterAttribute filter, Intent intent)
        {
            var data = intent.Data;
            return filter.Actions.Contains(intent.Action)
                && (filter.DataScheme == null || filter.DataScheme == data?.Scheme)
                && (filter.DataHost == null || filter.DataHost == data?.Host)
                && (filter.DataPathPrefix == null || (data?.Path ?? "").StartsWith(filter.DataPathPrefix, StringComparison.Ordinal));
        }

        // startActivity, run on the main thread.
        internal static void Launch(Intent intent)
        {
            var type = FindActivity(intent);
            if (type == null)
            {
                // An intent that no app activity takes is only recorded here (and a web address
                // goes to the browser), unlike Android, where startActivity throws
                // ActivityNotFoundException when nothing resolves the intent.
                OpenExternal(intent);
                return;
            }

            var info = type.GetCustomAttribute<ActivityAttribute>(false);
            var singleTask = info?.LaunchMode == LaunchMode.SingleTask;
            var reuse = singleTask || info?.LaunchMode == LaunchMode.SingleTop || intent.Flags.HasFlag(ActivityFlags.SingleTop);
            var top = Top;
            Activity existing;
            lock (_stack)
                existing = _stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);

            // ClearTop (or SingleTask): the activities above the existing one close; it takes the
            // intent itself when it may be reused, otherwise it closes too and a new one starts.
            var closing = new List<Activity>();
            if (existing != null && (singleTask || intent.Flags.HasFlag(ActivityFlags.ClearTop)))
            {
                lock (_stack)
                    closing.AddRange(_stack.Skip(_stack.IndexOf(existing) + (reuse ? 1 : 0)));
                if (!reuse)
                    existing = null;
            }
            else if (!(reuse && existing == top))
            {
                existing = null;
            }

            top?.DoPause();
            lock (_stack)
            {
                foreach (var activity in closing)
                {
                    activity.IsFinishing = true;
                    _stack.Remove(activity);
                }
            }

            if (existing != null)
            {
                existing.DoNewIntent(intent);
                existing.DoResume();
            }
            else
            {
                var activity = (Activity)Activator.CreateInstance(type);
                activity.Intent = intent;
                activity.NoHistory = info?.NoHistory == true || intent.Flags.HasFlag(ActivityFlags.NoHistory);
                lock (_stack)
                    _stack.Add(activity);
                activity.DoCreate();
                if (!activity.IsFinishing)
                    activity.DoResume();
            }

            foreach (var activity in closing)
                activity.DoDestroy();
            if (top != null && top != existing && !closing.Contains(top))
            {
                if (top.NoHistory)
                    Finish(top);
                else
                    top.DoStop();
            }
        }

        // finish(), run on the main thread: the one below comes back if this one was on top.
        internal static void Finish(Activity activity)
        {
            activity.IsFinishing = true;
            bool wasTop;
            lock (_stack)
            {
                if (!_stack.Contains(activity))
                    return;
                wasTop = _stack.Last() == activity;
            }
            activity.DoPause();
            lock (_stack)
                _stack.Remove(activity);
            if (wasTop)
                Top?.DoResume();
            activity.DoDestroy();
        }

        // Another app's screen. A web address opens the browser; on the sign-in page the browser
        // covers the app and, as the user signs in, follows the page's redirect to the app's
        // callback address and hands it back as an intent (or the user closes it: the app resumes).
        private static void OpenExternal(Intent intent)
        {
            lock (Application.ExternalIntents)
                Application.ExternalIntents.Add(intent);
            if (!IsWebView(intent))
                return;
            var url = intent.DataString;
            lock (Application.BrowserUrls)
                Application.BrowserUrls.Add(url);
            if (!intent.Data.Path.EndsWith("/authorize", StringComparison.Ordinal))
                return;
            Top?.DoStop();
            _ = SignInAsync(url);
        }

        private static async Task SignInAsync(string url)
        {
            Intent callback = null;
            if (!Application.BrowserCancels)
            {
                try
                {
                    // No page is shown and no user acts here: one plain GET is sent and its first
                    // redirect, if any, becomes the callback intent, unlike a real browser, which
                    // shows the sign-in page and waits for the user.
                    using (var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
                    using (var response = await http.GetAsync(url).ConfigureAwait(false))
                    {
                        var location = response.Headers.Location;
                        if (location != null)
                            callback = new Intent(Intent.ActionView, Net.Uri.Parse(location.IsAbsoluteUri ? location.OriginalString : new Uri(new Uri(url), location).AbsoluteUri));
                        else
                            Console.Error.WriteLine($"Browser: {url} answered {(int)response.StatusCode} without a redirect");
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine($"Browser: {url} failed: {e.Message}");
                }
            }
            Post(() =>
            {
                if (callback != null && FindActivity(callback) != null)
                    Launch(callback);
                else
                    Top?.DoResume();
            });
        }
    }
}
