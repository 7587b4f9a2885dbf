/*
 * Hosts the dashboard. It attaches a side menu and fills a container with a five- or six-button
 * grid, chosen from the bound view model and the device type. It opens or closes the side menu on
 * a tap or when the view model raises a trigger property. The view model is cached on each binding
 * change and checked again each time the page appears.
 */
using System;
using System.ComponentModel;
using Ellalia.Mobile.AppXF.Services;
using Ellalia.Mobile.AppXF.ViewModels;
using Ellalia.Mobile.AppXF.Views;
using SlideOverKit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ellalia.Mobile.AppXF.Pages
{
    public partial class DashboardPage : BaseContentPage
    {
        DashboardViewModel _vm;

        public DashboardPage()
        {
            InitializeComponent();

            this.SlideMenu = new DashboardSideMenuPage();

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (_vm != null && _vm.FromSideMenu)
            {
                // With the duration at zero the menu opens instantly when the page returns flagged
                // from the side menu. The flag is then cleared, and the 100 ms duration set in the
                // side menu's constructor is restored.
                this.SlideMenu.AnimationDurationMillisecond = 0;
                ShowMenu();
                _vm.FromSideMenu = false;
                this.SlideMenu.AnimationDurationMillisecond = 100;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            _vm = BindingContext as DashboardViewModel;

            if (_vm != null)
            {
                this.SlideMenu.BindingContext = _vm;

                View menuContainer = null;

                // Any count other than 6 falls back to the five-button layout.
                if (_vm.MenuButtonCount == 6)
                {
                    if (Device.Idiom == TargetIdiom.Phone)
                        menuContainer = new SixMainButtonView();
                    else
                        menuContainer = new SixMainButtonTabletView();
                }
                else
                {
                    if (Device.Idiom == TargetIdiom.Phone)
                        menuContainer = new FiveMainButtonView();
                    else
                        menuContainer = new FiveMainButtonTabletView();
                }

                Thickness indicatorMargin, menuMargin;
                // Top offsets: tablets get 440/60; phones get 410/35 when MvxApp.FontScale equals
                // 1, and 380/20 otherwise.
                if (Device.Idiom != TargetIdiom.Phone)
                {
                    indicatorMargin = new Thickness(0, 440, 0, 0);
                    menuMargin = new Thickness(0, 60, 0, 0);
                }
                else
                {
                    if (MvxApp.FontScale == 1)
                    {
                        indicatorMargin = new Thickness(0, 410, 0, 0);
                        menuMargin = new Thickness(0, 35, 0, 0);
                    }
                    else
                    {
                        indicatorMargin = new Thickness(0, 380, 0, 0);
                        menuMargin = new Thickness(0, 20, 0, 0);
                    }
                }

                // Thickness is a struct, so this edits the local copy. For example, an Android
                // phone at scale 1 ends with an indicator top of 430.
                if (Device.RuntimePlatform == Device.Android)
                    indicatorMargin.Top = indicatorMargin.Top + 20;

                indicatorContainer.Margin = indicatorMargin;
                menuContainer.Margin = menuMargin;
                // Each binding change replaces the grid in indicatorContainer.
                indicatorContainer.Children.Clear();
                indicatorContainer.Children.Add(menuContainer);

                // Removing before adding keeps a single handler when the same view model is bound
                // again, so one trigger toggles the menu once.
                _vm.PropertyChanged -= _vm_PropertyChanged;
                _vm.PropertyChanged += _vm_PropertyChanged;
            }
        }

        void _vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ShowSideMenuTrigger")
            {
                SetSlideMenuVisibility();
            }
        }

        void Gesture_Tapped(object sender, EventArgs e)
        {
            SetSlideMenuVisibility();
        }

        void SetSlideMenuVisibility()
        {
            // Hiding skips animation while opening goes through ShowMenu; each tap or trigger
            // flips whichever state the menu is in.
            if (this.SlideMenu.IsShown)
            {
                this.SlideMenu.HideWithoutAnimations();
            }
            else
            {
                ShowMenu();
            }
        }

        protected override int BottomNavCount
            => -1;
    }
}
