/*
 * Gives shared code device details and actions: app version text, a cached Auth0Client, culture
 * detection and setting, e-mail and URL launching, dialog setup and notch status. Culture
 * detection maps the Java default locale to a .NET culture, falling back first to its language
 * code and then to "en", and applies the result to the current thread. ShowUrlInBrowser uses the
 * Custom Tabs objects held in PermissionHelper only after AuthClient has been read; otherwise it
 * sends a plain view intent.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using Auth0.OidcClient;
using AndroidUri = Android.Net.Uri;

namespace Ellalia.Mobile.Droid.Services
{
    using AiForms.Dialogs;
    using Ellalia.Mobile.AppXF.Constants;
    using Ellalia.Mobile.AppXF.Models;
    using Ellalia.Mobile.AppXF.Services;
    using IdentityModel.OidcClient;
    using Java.Util;
    using MvvmCross;
    using MvvmCross.IoC;
    using MvvmCross.Platforms.Android;

    public class DeviceLocaleService : IDeviceLocale
    {
        private Auth0Client _client;
        private IBrowserService BrowserService => Mvx.IoCProvider.Resolve<IBrowserService>();

        public string AppVersion => GetVersionName();

        public IAuth0Client AuthClient => GetAuthClient();

        private string GetVersionName()
        {
            // Produces text such as "2.3.1 (57)"; from Android P the long version code is read,
            // because the int one is deprecated there.
            var info = Android.App.Application.Context.ApplicationContext.PackageManager.GetPackageInfo(Android.App.Application.Context.ApplicationContext.PackageName, 0);
            var versionNumber = Build.VERSION.SdkInt >= BuildVersionCodes.P ? info.LongVersionCode.ToString() ?? "" : info.VersionCode.ToString() ?? "";
            return info.VersionName + " (" + versionNumber + ")";
        }

        /// <summary>
        /// Built on first access and reused afterwards; its browser comes from BrowserService, so
        /// sign-in goes through CustomAuth0BrowserWithExtraParams. A non-null _client is also what
        /// lets ShowUrlInBrowser use custom tabs.
        /// </summary>
        private Auth0Client GetAuthClient()
        {
            // The callback is the one LoginActivity's intent filter takes, whatever the sign-in domain.
            return _client ?? (_client = new Auth0Client(new Auth0ClientOptions { Domain = UrlConstants.Auth0Domain, ClientId = UrlConstants.Auth0ClientId, Scope = "openid email profile user_metadata app_metadata picture", Browser = BrowserService.BrowserDelegate,
                RedirectUri = "com.ellalia.mobile.droid.feature://login-tenant.example/android/com.ellalia.mobile.droid.feature/callback" }));
        }

        public void SetLocale(CultureInfo ci)
        {
            // Only the calling thread's cultures change; other threads keep theirs.
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        public CultureInfo GetCurrentCultureInfo()
        {
            string netLanguage = "en";
            Locale androidLocale = Java.Util.Locale.Default;
            // Java reports a locale such as "en_AU", which becomes "en-AU" before the mapping.
            netLanguage = AndroidToDotnetLanguage(androidLocale.ToString().Replace("_", "-"));
            CultureInfo ci = null;
            try
            {
                // An unknown tag throws CultureNotFoundException; the language-only fallback is
                // tried next, and "en" last.
                ci = new CultureInfo(netLanguage);
            }
            catch (CultureNotFoundException)
            {
                try
                {
                    ci = new CultureInfo(ToDotnetFallbackLanguage(new PlatformCulture(netLanguage)));
                }
                catch (CultureNotFoundException)
                {
                    ci = new CultureInfo("en");
                }
            }

            this.SetLocale(ci);
            return ci;
        }

        /// <summary>
        /// Renames tags Android reports with legacy or regional codes that .NET lacks: the Malay
        /// regions collapse to "ms", and "iw" and "in" become "he" and "id". Other tags pass
        /// through unchanged.
        /// </summary>
        string AndroidToDotnetLanguage(string androidLanguage)
        {
            var netLanguage = androidLanguage;
            switch (androidLanguage)
            {
                case "ms-BN":
                case "ms-MY":
                case "ms-SG":
                    netLanguage = "ms";
                    break;
                case "gsw-CH":
                    netLanguage = "de-CH";
                    break;
                case "iw-IL":
                    netLanguage = "he-IL";
                    break;
                case "in-ID":
                    netLanguage = "id-ID";
                    break;
            }
            return netLanguage;
        }

        /// <summary>
        /// Keeps only the language code from PlatformCulture, so "gsw" in any region ends up as
        /// "de-CH".
        /// </summary>
        string ToDotnetFallbackLanguage(PlatformCulture platCulture)
        {
            var netLanguage = platCulture.LanguageCode;
            switch (platCulture.LanguageCode)
            {
                case "gsw":
                    netLanguage = "de-CH";
                    break;
            }
            return netLanguage;
        }

        public void SendEmail(string email)
        {
            var emailIntent = new Intent(Intent.ActionSend);
            emailIntent.PutExtra(Intent.ExtraEmail, new[] { email });
            // The rfc822 type narrows the chooser to mail apps; NewTask is needed because the
            // start comes from the application context.
            emailIntent.SetType("message/rfc822");
            emailIntent.AddFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(emailIntent);
        }

        public void InitAiFormsDialog()
        {
            var activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

            // With no current top activity, the dialogs stay uninitialised.
            if (activity != null)
            {
                Dialogs.Init(activity);
            }
        }

        public void ShowUrlInBrowser(string url, bool inBrowserController)
        {
            var realUrl = url.StartsWith("http://", StringComparison.CurrentCulture) || url.StartsWith("https://", StringComparison.CurrentCulture) ? url : "http://" + url;

            // Custom tabs are tried only once AuthClient has been read; any exception during the
            // launch is swallowed, and no other browser is tried.
            if (_client != null && inBrowserController)
            {
                try
                {
                    Helpers.PermissionHelper._tabActivityManager.LaunchUrl(realUrl, Helpers.PermissionHelper._tabIntent);
                }
                catch (Exception)
                { }
            }
            else
            {
                var activityElement = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

                var intent = new Intent(Intent.ActionView, AndroidUri.Parse(realUrl));
                CanStartIntent(intent, activityElement);
            }
        }

        /// <summary>
        /// Throws unless given an Activity, which includes a null top activity. It starts the
        /// intent when either a service or an activity resolves it; the returned flag reflects only
        /// the service query, and ShowUrlInBrowser ignores it.
        /// </summary>
        bool CanStartIntent(Intent intent, Context context)
        {
            if (!(context is Android.App.Activity))
            {
                throw new Exception("Not a valid context");
            }
            var activity = context as Android.App.Activity;
            var package = activity.PackageManager;
            var list = package.QueryIntentServices(intent, PackageInfoFlags.MatchAll);
            bool isAvailable = list.Any();

            // http://developer.android.com/reference/android/content/pm/PackageManager.html#resolveActivity(android.content.Intent, int)
            ComponentName cn = intent.ResolveActivity(package);

            if (isAvailable || cn != null)
            {
                activity.StartActivity(intent);
            }

            return isAvailable;
        }

        public bool HasNotch => CheckIfHasNotch();

        /// <summary>
        /// Always reports no notch.
        /// </summary>
        private bool CheckIfHasNotch()
        {
            return false;
        }
    }
}
