// Stand-in for SlideOverKit (not served here): a page with a slide-in menu that keeps whether it is shown (no renderer draws it).
using Xamarin.Forms;

namespace SlideOverKit
{
    public enum MenuOrientation
    {
        LeftToRight,
        RightToLeft
    }

    public class SlideMenuView : ContentView
    {
        private bool _isShown;

        public bool IsFullScreen { get; set; }
        public MenuOrientation MenuOrientations { get; set; }
        public int AnimationDurationMillisecond { get; set; }

        public bool IsShown
        {
            get => _isShown;
            internal set
            {
                _isShown = value;
                OnPropertyChanged();
            }
        }

        public void HideWithoutAnimations() => IsShown = false;
    }

    public class MenuContainerPage : ContentPage
    {
        private SlideMenuView _slideMenu;

        public SlideMenuView SlideMenu
        {
            get => _slideMenu;
            set
            {
                _slideMenu = value;
                if (value != null)
                    value.Parent = this;
            }
        }

        public void ShowMenu()
        {
            if (_slideMenu != null)
                _slideMenu.IsShown = true;
        }
    }
}
