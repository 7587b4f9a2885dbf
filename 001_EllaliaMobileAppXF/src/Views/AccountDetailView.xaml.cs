/*
 * Loads this screen's XAML layout; it holds no logic of its own.
 */
namespace Ellalia.Mobile.AppXF.Views
{
    public partial class AccountDetailView : BaseContentView
    {
        public AccountDetailView()
        {
            InitializeComponent();
        }
    }
}
