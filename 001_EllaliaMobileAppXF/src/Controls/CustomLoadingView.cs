using AiForms.Dialogs.Abstractions;
using Xamarin.Forms;

namespace Ellalia.Mobile.AppXF.Controls
{
    /// <summary>
    /// The loading overlay of AlertService.ShowLoading: a spinner and its BindingContext's Text.
    /// </summary>
    public class CustomLoadingView : LoadingView
    {
        public CustomLoadingView()
        {
            var text = new Label { HorizontalTextAlignment = TextAlignment.Center };
            text.SetBinding(Label.TextProperty, "Text");

            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Children = { new ActivityIndicator { IsRunning = true }, text }
            };
        }
    }
}
