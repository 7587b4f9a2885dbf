// Stand-in for the Android support libraries (not served here): Chrome Custom Tabs, served by the phone's browser.
using Android.App;
using Android.Content;

namespace Android.Support.CustomTabs
{
    public delegate void CustomTabsServiceConnectedDelegate(ComponentName name, CustomTabsClient client);

    public class CustomTabsClient : Java.Lang.Object
    {
        internal CustomTabsClient()
        {
        }
    }

    public class CustomTabsSession : Java.Lang.Object
    {
        internal CustomTabsSession()
        {
        }
    }

    public class CustomTabsIntent : Java.Lang.Object
    {
        private CustomTabsIntent()
        {
        }

        public Intent Intent { get; } = new Intent(Intent.ActionView);

        public class Builder
        {
            /// <summary>
            /// The session is ignored here, so the built intent is a plain view intent; Android's
            /// builder ties the tab's intent to the session.
            /// </summary>
            public Builder(CustomTabsSession session)
            {
            }

            public CustomTabsIntent Build() => new CustomTabsIntent();
        }
    }

    public class CustomTabsActivityManager : Java.Lang.Object
    {
        private readonly Activity _activity;

        public CustomTabsActivityManager(Activity parentActivity)
        {
            _activity = parentActivity;
        }

        public event CustomTabsServiceConnectedDelegate CustomTabsServiceConnected;

        public CustomTabsSession Session { get; private set; }

        // The phone's browser offers the service; it connects on the main thread.
        public bool BindService(string packageName = null)
        {
            Host.Post(() =>
            {
                var client = new CustomTabsClient();
                Session = new CustomTabsSession();
                CustomTabsServiceConnected?.Invoke(new ComponentName(packageName ?? Host.BrowserPackage, "org.chromium.chrome.browser.customtabs.CustomTabsConnectionService"), client);
            });
            return true;
        }

        /// <summary>
        /// The flags are ignored and the answer is always true; the real call reports whether the
        /// browser accepted the warm-up.
        /// </summary>
        public bool Warmup(long flags) => true;

        // Opens the page in a tab of the phone's browser (see Application.BrowserUrls).
        public void LaunchUrl(string url, CustomTabsIntent customTabsIntent = null)
        {
            var intent = (customTabsIntent ?? new CustomTabsIntent.Builder(Session).Build()).Intent;
            _activity.StartActivity(intent.SetData(Android.Net.Uri.Parse(url)));
        }
    }
}
