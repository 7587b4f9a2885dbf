/*
 * Loads this screen's XAML layout; the constructor does nothing more.
 */
namespace Ellalia.Mobile.AppXF.Views
{
    public partial class BRewardsView : BaseContentView

    {
        public BRewardsView()
        {
            InitializeComponent();
        }
    }
}
