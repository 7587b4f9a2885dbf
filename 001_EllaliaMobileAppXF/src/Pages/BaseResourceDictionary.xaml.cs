/*
 * Code-behind for a resource dictionary whose entries are loaded from its XAML by
 * InitializeComponent.
 */
using Acr.UserDialogs;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ellalia.Mobile.AppXF.Pages
{
    public partial class BaseResourceDictionary : ResourceDictionary
    {
        public BaseResourceDictionary()
        {
            this.InitializeComponent();
        }
    }
}
