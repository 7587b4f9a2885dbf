/*
 * Android application class that starts MvvmCross with CustomMvxSetup and MvxApp. In OnCreate it
 * then sets up image caching, the AppCenter helper, the carousel renderer and user dialogs.
 */
using Android.App;
using Android.Runtime;
using FFImageLoading.Forms.Platform;
using Ellalia.Mobile.AppXF;

using MvvmCross;
using MvvmCross.Droid.Support.V7.AppCompat;

namespace Ellalia.Mobile.Droid
{
    [Application(Label = "Ellalia", ResizeableActivity = false, Debuggable = false, LargeHeap = true)]

    public class MainApplication : MvxAppCompatApplication<CustomMvxSetup, MvxApp>
    {
        public MainApplication()
        {

        }

        /// <summary>
        /// Xamarin.Android calls this constructor to wrap an existing Java instance of the
        /// application.
        /// </summary>
        public MainApplication(System.IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();

            CachedImageRenderer.Init(false);
            var ignore = new FFImageLoading.Transformations.BlurredTransformation();
            Ellalia.Mobile.Droid.Helpers.AppCenterHelper.Init();
            CarouselView.FormsPlugin.Android.CarouselViewRenderer.Init();
            Acr.UserDialogs.UserDialogs.Init(this);
        }
    }
}
