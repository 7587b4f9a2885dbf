/*
 * Shared ContentView base that the screens here derive from; it loads only its own XAML.
 */
namespace Ellalia.Mobile.AppXF.Views
{
    using Xamarin.Forms;

    public partial class BaseContentView : ContentView
    {
        public BaseContentView()
        {
            InitializeComponent();
        }
    }
}
