/*
 * A reusable Xamarin.Forms view with no logic of its own; its content is defined in paired XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ellalia.Mobile.AppXF.Templates
{
    public partial class ThreeButtonNavigationTemplate : ContentView
    {
        #region -- Constructor --

        public ThreeButtonNavigationTemplate()
        {
            // Turns the paired XAML into this view's child elements.
            InitializeComponent();
        }

        #endregion
    }
}
