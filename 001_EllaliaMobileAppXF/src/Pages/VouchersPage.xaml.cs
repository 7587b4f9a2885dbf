/*
 * Code-behind for a page loaded from its XAML, shown with the three-button bottom-navigation
 * template.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ellalia.Mobile.AppXF.Pages
{
    public partial class VouchersPage : BaseContentPage
    {
        public VouchersPage()
        {
            this.InitializeComponent();
        }

        protected override int BottomNavCount => 3;
    }
}
