// Stand-in for MvvmCross.Forms (not served here): the Forms presenter parts, presentation attributes and Mvx pages.
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Presenters
{
    // The platform presenter (Android's MvxFormsAndroidViewPresenter) that owns the Forms application.
    public interface IMvxFormsViewPresenter : IMvxViewPresenter
    {
        Application FormsApplication { get; }
        IMvxFormsPagePresenter FormsPagePresenter { get; set; }
    }

    public interface IMvxFormsPagePresenter
    {
        Task<bool> CloseContentPage(IMvxViewModel viewModel, MvxContentPagePresentationAttribute attribute);
    }

    public class MvxFormsPagePresenter : IMvxFormsPagePresenter
    {
        public MvxFormsPagePresenter(IMvxFormsViewPresenter platformPresenter)
        {
            PlatformFormsViewPresenter = platformPresenter;
        }

        public IMvxFormsViewPresenter PlatformFormsViewPresenter { get; }

        public Application FormsApplication => PlatformFormsViewPresenter.FormsApplication;

        // Closes the page of the top navigation stack whose BindingContext is the view model.
        public virtual Task<bool> CloseContentPage(IMvxViewModel viewModel, MvxContentPagePresentationAttribute attribute)
        {
            var page = TopNavigationPage()?.Navigation.NavigationStack.FirstOrDefault(p => p.BindingContext == viewModel);
            return ClosePage(FormsApplication.MainPage, page, attribute);
        }

        // The NavigationPage at the top of rootPage (the main page by default), or null.
        public NavigationPage TopNavigationPage(Page rootPage = null)
        {
            switch (rootPage ?? FormsApplication?.MainPage)
            {
                case NavigationPage navigationPage:
                    return navigationPage;
                case FlyoutPage flyoutPage:
                    return TopNavigationPage(flyoutPage.Detail);
                case TabbedPage tabbedPage:
                    return TopNavigationPage(tabbedPage.CurrentPage);
                default:
                    return null;
            }
        }

        // Pops the page when it is on top of the navigation stack, removes it otherwise; false when not found.
        protected async Task<bool> ClosePage(Page rootPage, Page page, MvxPagePresentationAttribute attribute)
        {
            var navigationPage = TopNavigationPage(rootPage);
            if (page == null || navigationPage == null || !navigationPage.Navigation.NavigationStack.Contains(page))
                return false;
            if (navigationPage.CurrentPage == page)
                await navigationPage.PopAsync();
            else
                navigationPage.Navigation.RemovePage(page);
            return true;
        }
    }
}

namespace MvvmCross.Forms.Presenters.Attributes
{
    public class MvxPagePresentationAttribute : Attribute
    {
    }

    public class MvxContentPagePresentationAttribute : MvxPagePresentationAttribute
    {
    }
}

namespace MvvmCross.Forms.Views
{
    public interface IMvxPage
    {
    }

    public class MvxContentPage : ContentPage, IMvxPage
    {
    }
}
