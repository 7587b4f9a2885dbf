/*
 * Code-behind for the vouchers view; it only loads its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ellalia.Mobile.AppXF.Views
{
    public partial class VouchersView : BaseContentView
    {
        public VouchersView()
        {
            InitializeComponent();
        }
    }
}
