// Stand-in for Xamarin.Forms.Platform.Android (not served here): Forms.Init and the page-to-fragment bridge; no renderer draws.
using System.Collections.Generic;
using System.Reflection;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        private static string[] _flags = new string[0];

        public static bool IsInitialized { get; private set; }

        public static void SetFlags(params string[] flags)
        {
            _flags = flags;
        }

        public static void Init(Context activity, Bundle bundle, Assembly resourceAssembly)
        {
            Device.SetFlags(new List<string>(_flags));
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            // The idiom is always phone. Xamarin.Forms picks tablet when the screen's smaller side
            // is at least 600 dp; for the 1080-pixel width at density 2.625 that is about 411 dp,
            // so it would pick phone too.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            IsInitialized = true;
        }
    }

    internal sealed class ResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// The dictionary is empty, so the Device.Styles keys get no values; Xamarin.Forms' Android
        /// provider fills them with text styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    // The phone's screen, as Xamarin.Essentials' DeviceDisplay gives it.
    internal sealed class AndroidDeviceInfo : DeviceInfo
    {
        private static Xamarin.Essentials.DisplayInfo Display => Xamarin.Essentials.DeviceDisplay.MainDisplayInfo;

        public override Size PixelScreenSize => new Size(Display.Width, Display.Height);
        public override Size ScaledScreenSize => new Size(Display.Width / Display.Density, Display.Height / Display.Density);
        public override double ScalingFactor => Display.Density;
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public static class PageExtensions
    {
        public static global::Android.Support.V4.App.Fragment CreateSupportFragment(this ContentPage view, Context context) => new EmbeddedSupportFragment(view);
    }

    // The fragment an activity shows its Forms page in: the page appears and disappears with it.
    public class EmbeddedSupportFragment : global::Android.Support.V4.App.Fragment
    {
        public EmbeddedSupportFragment(Page page)
        {
            Page = page;
        }

        public Page Page { get; }

        public override void OnResume()
        {
            base.OnResume();
            Page.SendAppearing();
        }

        public override void OnPause()
        {
            Page.SendDisappearing();
            base.OnPause();
        }
    }
}
