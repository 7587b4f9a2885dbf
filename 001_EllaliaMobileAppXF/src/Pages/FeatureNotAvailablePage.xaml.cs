/*
 * Code-behind for a page loaded from its XAML; a count of 0 selects the headerless one-button
 * navigation template.
 */
using Acr.UserDialogs;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ellalia.Mobile.AppXF.Pages
{
    public partial class FeatureNotAvailablePage : BaseContentPage
    {
        public FeatureNotAvailablePage()
        {
            this.InitializeComponent();
        }

        protected override int BottomNavCount => 0;
    }
}
