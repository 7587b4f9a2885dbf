/*
 * Code-behind for a page loaded from its XAML; a count of 3 selects the three-button
 * bottom-navigation template.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ellalia.Mobile.AppXF.Pages
{
    public partial class TransactionNotificationPage : BaseContentPage
    {
        public TransactionNotificationPage()
        {
            this.InitializeComponent();
        }

        protected override int BottomNavCount => 3;
    }
}
