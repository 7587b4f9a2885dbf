/*
 * A reusable Xamarin.Forms view whose layout is declared only in its paired XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ellalia.Mobile.AppXF.Templates
{
    public partial class TwoButtonNavigationTemplate : ContentView
    {
        #region -- Constructor --

        public TwoButtonNavigationTemplate()
        {
            // Builds the child views from XAML. The view stays blank if this call is removed.
            InitializeComponent();
        }

        #endregion
    }
}
