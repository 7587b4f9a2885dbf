/*
 * Loads this screen's XAML layout; it keeps no code-behind logic beyond that.
 */
namespace Ellalia.Mobile.AppXF.Views
{
    using Ellalia.Mobile.AppXF.Controls;

    public partial class BRewardsMainView : BaseContentView

    {
        public BRewardsMainView()
        {
            InitializeComponent();
        }
    }
}
