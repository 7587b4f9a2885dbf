/*
 * Code-behind for a page loaded from its XAML, shown with the two-button bottom-navigation
 * template.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ellalia.Mobile.AppXF.Pages
{
    public partial class ProcessSalePage : BaseContentPage
    {
        public ProcessSalePage()
        {
            this.InitializeComponent();
        }

        protected override int BottomNavCount => 2;
    }
}
