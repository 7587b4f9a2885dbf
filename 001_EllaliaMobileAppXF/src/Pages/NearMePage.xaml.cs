/*
 * Code-behind for a page loaded from its XAML, shown with the one-button navigation template.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ellalia.Mobile.AppXF.Pages
{
    public partial class NearMePage : BaseContentPage
    {
        public NearMePage()
        {
            this.InitializeComponent();
        }

        protected override int BottomNavCount => 1;
    }
}
