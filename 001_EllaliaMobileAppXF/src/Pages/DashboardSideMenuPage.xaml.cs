/*
 * Sets up the dashboard side menu as a full-screen panel that slides from right to left and is
 * sized to the display width. It uses a 100 ms animation and adds 34 units of top padding when the
 * resolved IDeviceLocale reports a notch.
 */
using Ellalia.Mobile.AppXF.Services;
using SlideOverKit;
using MvvmCross;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ellalia.Mobile.AppXF.Pages
{
    public partial class DashboardSideMenuPage : SlideMenuView
    {
        public DashboardSideMenuPage()
        {
            InitializeComponent();

            this.IsFullScreen = true;

            this.WidthRequest = DeviceDisplay.MainDisplayInfo.Width;
            this.MenuOrientations = MenuOrientation.RightToLeft;
            this.AnimationDurationMillisecond = 100;

            //Add paddingtop for iphones with notch
            if (Mvx.IoCProvider.Resolve<IDeviceLocale>().HasNotch)
            {
                this.Padding = new Thickness(0, 34, 0, 0);
            }
        }
    }
}
