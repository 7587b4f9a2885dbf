/*
 * Shows a web page behind a playing loading animation, which is stopped and hidden when a
 * navigation completes. A new-page navigation to one authorization address makes the web view load
 * the bound view model's WebUrl.
 */
using Ellalia.Mobile.AppXF.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ellalia.Mobile.AppXF.Views
{
    public partial class InAppWebDisplayView : BaseContentView
    {
        private InAppWebDisplayViewModel _vm = null;
        public InAppWebDisplayView()
        {
            InitializeComponent();
            // Removing each handler before adding it leaves one subscription per event.
            myWebview.Navigating -= MyWebview_Navigating;
            myWebview.Navigating += MyWebview_Navigating;
            myWebview.Navigated -= MyWebview_Navigated;
            myWebview.Navigated += MyWebview_Navigated;
            animationView.IsPlaying = true;
        }

        private void MyWebview_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // Any completed navigation hides the loading view, and nothing here shows it again.
            animationView.IsPlaying = false;
            loadingView.IsVisible = false;
        }

        private void MyWebview_Navigating(object sender, WebNavigatingEventArgs e)
        {

            // Only new-page navigations are checked, so back, forward and reload events pass
            // through.
            if (e.NavigationEvent == WebNavigationEvent.NewPage)
            {
                var url = e.Url;
                // e.Cancel is left false, so Source is set to WebUrl without cancelling this
                // navigation; _vm must be bound by now.
                if (url.StartsWith("https://login-tenant.example/authorize"))
                    myWebview.Source = _vm.WebUrl;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Other context types leave _vm unchanged.
            if (BindingContext is InAppWebDisplayViewModel vm)
                _vm = vm;
        }
    }
}
