// Stand-in for Mono.Android (not served here): Context, Intent and the package manager.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        private static readonly PackageManager _packageManager = new PackageManager();

        public virtual Context ApplicationContext => Application.Context;
        public PackageManager PackageManager => _packageManager;
        public string PackageName => PackageManager.AppPackageName;

        /// <summary>
        /// Android hands the intent to the system's activity manager; this stub only posts a launch
        /// to Host and returns at once.
        /// </summary>
        public virtual void StartActivity(Intent intent) => Host.Post(() => Host.Launch(intent));

        // Granted unless the host denies the permission (Application.DeniedPermissions).
        public Permission CheckSelfPermission(string permission) => Host.IsDenied(permission) ? Permission.Denied : Permission.Granted;
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x04000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
        NoHistory = 0x40000000
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        private readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public Intent()
        {
        }

        /// <summary>
        /// The context argument is ignored here. Android takes the package from it to build the
        /// explicit component.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            ActivityType = type;
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        // The activity class the intent names explicitly (null for an implicit intent).
        public Type ActivityType { get; }
        /// <summary>
        /// There is no SetAction, unlike Android's Intent. The action can only be given to a
        /// constructor.
        /// </summary>
        public string Action { get; }
        public Android.Net.Uri Data { get; private set; }
        public string DataString => Data?.ToString();
        public ActivityFlags Flags { get; private set; }
        public string Type { get; private set; }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            _extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, string[] value)
        {
            _extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => _extras.TryGetValue(name, out var value) ? value as string : null;
        public string[] GetStringArrayExtra(string name) => _extras.TryGetValue(name, out var value) ? value as string[] : null;

        // An app activity, or the phone's browser for a web address; null when nothing takes it.
        public ComponentName ResolveActivity(PackageManager pm)
        {
            var type = Host.FindActivity(this);
            if (type != null)
                return new ComponentName(PackageManager.AppPackageName, type.FullName);
            return Host.IsWebView(this) ? new ComponentName(Host.BrowserPackage, "com.google.android.apps.chrome.Main") : null;
        }
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public string PackageName { get; }
        public string ClassName { get; }
    }

    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Granted = 0,
        Denied = -1
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Portrait = 1
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2
    }

    [Flags]
    public enum ConfigChanges
    {
        Locale = 0x4,
        Orientation = 0x80
    }

    [Flags]
    public enum PackageInfoFlags
    {
        MatchAll = 0x20000
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
        public int VersionCode { get; internal set; }
        public long LongVersionCode { get; internal set; }
    }

    public class ResolveInfo : Java.Lang.Object
    {
    }

    public class PackageManager : Java.Lang.Object
    {
        private const string AndroidNs = "http://schemas.android.com/apk/res/android";
        private static string _packageName;
        private static string _versionName;
        private static int? _versionCode;

        internal PackageManager()
        {
        }

        // The installed package: what the app's manifest says (Properties/AndroidManifest.xml
        // embedded in the app's assembly as "AndroidManifest.xml"), unless the host sets it.
        public static string AppPackageName
        {
            get => _packageName ??= ReadManifest(null, "package") ?? Application.Context?.GetType().Assembly.GetName().Name.ToLowerInvariant();
            set => _packageName = value;
        }

        public static string AppVersionName
        {
            // With no versionName in the manifest, the stub reports "1.0" instead of an installed
            // package's value.
            get => _versionName ??= ReadManifest(AndroidNs, "versionName") ?? "1.0";
            set => _versionName = value;
        }

        public static int AppVersionCode
        {
            // A missing or non-numeric versionCode gives 1 here.
            get => _versionCode ??= int.TryParse(ReadManifest(AndroidNs, "versionCode"), out var code) ? code : 1;
            set => _versionCode = value;
        }

        /// <summary>
        /// The name and flags are not checked. Any package name gets this app's version, where
        /// Android throws NameNotFoundException for a package that is not installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            return new PackageInfo { PackageName = packageName, VersionName = AppVersionName, VersionCode = AppVersionCode, LongVersionCode = AppVersionCode };
        }

        // No service on the phone answers an app's intents.
        public IList<ResolveInfo> QueryIntentServices(Intent intent, PackageInfoFlags flags) => new List<ResolveInfo>();

        private static string ReadManifest(string ns, string attribute)
        {
            using (var stream = Application.Context?.GetType().Assembly.GetManifestResourceStream("AndroidManifest.xml"))
            {
                if (stream == null)
                    return null;
                // If the manifest lacks the attribute, the string cast of the null XAttribute
                // gives null, so the callers' fallbacks apply.
                return (string)XDocument.Load(stream).Root.Attribute(ns == null ? XName.Get(attribute) : XName.Get(attribute, ns));
            }
        }
    }
}
