/*
 * Defines labels for menu buttons. The base label shows white, tail-truncated StagSans-Book text
 * and is input-transparent, so taps pass to the view beneath it. The derived label switches to a
 * smaller font size on displays 750 pixels wide or narrower.
 */
using Ellalia.Mobile.AppXF.OtherResources;
using Xamarin.Forms;

namespace Ellalia.Mobile.AppXF.Pages
{
    public class BaseMenuButtonLabel: Label
    {
        public BaseMenuButtonLabel(): base()
        {
            this.InputTransparent = true;
            this.LineBreakMode = LineBreakMode.TailTruncation;
            this.TextColor = Color.White;
            this.FontFamily = OtherResources.FontFamily.StagSansBook;
            this.FontSize = FontSizes.DefaultSize;
        }
    }
    public class MenuButtonLabel: BaseMenuButtonLabel
    {
        public MenuButtonLabel():base()
        {
            var screenWidth = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Width;

            if (screenWidth <= 750)
                this.FontSize = FontSizes.SmallSize3;
            else
                this.FontSize = FontSizes.DefaultSize;
        }
    }
}
