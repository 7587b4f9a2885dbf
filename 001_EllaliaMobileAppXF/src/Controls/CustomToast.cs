using AiForms.Dialogs.Abstractions;
using Xamarin.Forms;

namespace Ellalia.Mobile.AppXF.Controls
{
    /// <summary>
    /// The toast of AlertService.Toast: shows its BindingContext's Text.
    /// </summary>
    public class CustomToast : ToastView
    {
        public CustomToast()
        {
            var text = new Label { Padding = 10 };
            text.SetBinding(Label.TextProperty, "Text");
            Content = text;
        }
    }
}
