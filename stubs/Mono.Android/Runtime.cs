// Stand-in for Mono.Android (not served here): runtime attributes, OS and small platform types the app touches.
using System;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        // Resource ids are the constants of Resource.Designer.cs; nothing to update.
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string Camera = "android.permission.CAMERA";
        }
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        M = 23,
        P = 28
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always answers P (28), unlike Android, where SdkInt reports the device's own API
            /// level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    public class Bundle : Java.Lang.Object
    {
    }

    public sealed class Looper : Java.Lang.Object
    {
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string _text;
        private readonly System.Uri _parsed;

        private Uri(string text)
        {
            _text = text;
            // A string that is not an absolute URI leaves _parsed null, so Scheme, Host and Path
            // give null, unlike Android's Uri.parse, which still splits a relative string and
            // returns its path.
            System.Uri.TryCreate(text, UriKind.Absolute, out _parsed);
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public string Scheme => _parsed?.Scheme;
        public string Host => _parsed?.Host;
        public string Path => _parsed?.AbsolutePath;

        public override string ToString() => _text;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
    }
}

namespace Android.Util
{
    // The phone's log (logcat): written to standard error.
    public static class Log
    {
        public static int Error(string tag, string msg) => Write("E", tag, msg);
        public static int Info(string tag, string msg) => Write("I", tag, msg);

        private static int Write(string level, string tag, string msg)
        {
            Console.Error.WriteLine($"{level}/{tag}: {msg}");
            // Always returns 0, unlike Android's Log methods, which return the number of bytes
            // written.
            return 0;
        }
    }
}

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public Location(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
    }
}

// Namespaces the app imports without using a member: one type each so the imports resolve.
namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
    }
}

namespace Android.Webkit
{
    public class WebView : Java.Lang.Object
    {
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
    }
}
