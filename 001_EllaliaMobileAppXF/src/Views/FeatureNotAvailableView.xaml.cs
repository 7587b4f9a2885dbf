/*
 * Code-behind for the feature-not-available view; it only loads its XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ellalia.Mobile.AppXF.Views
{
    public partial class FeatureNotAvailableView : BaseContentView
    {
        public FeatureNotAvailableView()
        {
            InitializeComponent();
        }
    }
}
