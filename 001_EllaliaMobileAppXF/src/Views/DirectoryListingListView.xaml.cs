/*
 * Loads this screen's XAML layout; all its behaviour comes from that markup.
 */
namespace Ellalia.Mobile.AppXF.Views
{
    using Xamarin.Forms;

    public partial class DirectoryListingListView : BaseContentView
    {
        public DirectoryListingListView()
        {
            InitializeComponent();
        }
    }
}
