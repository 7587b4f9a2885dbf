/*
 * Code-behind for a page loaded from its XAML; -1 matches no case, so no template is set.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ellalia.Mobile.AppXF.Pages
{
    public partial class LoginPage : BaseContentPage
    {
        public LoginPage()
        {
            this.InitializeComponent();
        }

        protected override int BottomNavCount => -1;
    }
}
