using AiForms.Dialogs.Abstractions;
using Ellalia.Mobile.AppXF.Resources;
using Xamarin.Forms;

namespace Ellalia.Mobile.AppXF.Controls
{
    /// <summary>
    /// A dialog showing the HTML in its BindingContext's Text (AlertService.ShowHtmlDialog) with an
    /// OK button that closes it.
    /// </summary>
    public class HtmlDialogAlert : DialogView
    {
        public HtmlDialogAlert()
        {
            var html = new HtmlWebViewSource();
            html.SetBinding(HtmlWebViewSource.HtmlProperty, "Text");

            var ok = new Button { Text = AppResource.Common_Ok };
            ok.Clicked += (s, e) => DialogNotifier?.Complete();

            Content = new StackLayout
            {
                Padding = 10,
                Children =
                {
                    new WebView { Source = html, VerticalOptions = LayoutOptions.FillAndExpand },
                    ok
                }
            };
        }
    }
}
