/*
 * StackLayout whose children come from its XAML; the constructor only loads them.
 */
namespace Ellalia.Mobile.AppXF.Views
{
    public partial class FiveMainButtonTabletView : Xamarin.Forms.StackLayout
    {
        public FiveMainButtonTabletView()
        {
            InitializeComponent();
        }
    }
}
