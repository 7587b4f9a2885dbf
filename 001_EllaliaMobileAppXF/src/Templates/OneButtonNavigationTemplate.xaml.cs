/*
 * A reusable Xamarin.Forms view whose whole layout comes from its paired XAML file.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ellalia.Mobile.AppXF.Templates
{
    public partial class OneButtonNavigationTemplate : ContentView
    {
        #region -- Constructor --

        public OneButtonNavigationTemplate()
        {
            // Builds the XAML-declared children. Any x:Name fields are null until this runs.
            InitializeComponent();
        }

        #endregion
    }
}
