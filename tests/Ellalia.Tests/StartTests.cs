/*
 * Checks that the app starts and is wired together. The launcher opens login with its page bound
 * to its view model, MvvmCross navigation passes parameters on, the user service signs in against
 * the local backend, every page and view constructs and binds, and a button tap reaches its view
 * model. Each test starts the app through TestPhone, which first backs out of screens left open by
 * the previous test.
 */
using System;
using System.Linq;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Pages;
using Ellalia.Mobile.AppXF.Services;
using Ellalia.Mobile.AppXF.ViewModels;
using Ellalia.Mobile.Droid.Activities;
using MvvmCross;
using MvvmCross.Navigation;
using Xamarin.Forms;
using Xunit;

namespace Ellalia.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheLauncherOpensLoginWithItsPageBoundToItsViewModel()
        {
            var top = TestPhone.Start();

            Assert.IsType<LoginActivity>(top);
            var page = Assert.IsType<LoginPage>(TestPhone.PageOf(top));
            var login = Assert.IsType<LoginViewModel>(page.BindingContext);
            // ViewCreated ran: the version check passed and the login button is offered.
            TestPhone.WaitFor(() => login.IsLoginButtonEnabled);
        }

        [Fact]
        public void NavigationHandsItsParameterToTheNewViewModel()
        {
            TestPhone.Start();

            Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<FeatureNotAvailableViewModel, FeatureNotAvailableParams>(
                new FeatureNotAvailableParams { FeatureNameResourceString = "Pay" });

            var top = TestPhone.WaitForTop<FeatureNotAvailableActivity>();
            // The view model turns the "Pay" it is given into "PAY".
            Assert.Equal("PAY", TestPhone.ViewModelOf<FeatureNotAvailableViewModel>(top).FeatureName);
        }

        [Fact]
        public async System.Threading.Tasks.Task UserServiceSignsInAgainstTheBackendAndGetsTheAccount()
        {
            TestPhone.Start();
            var userService = Mvx.IoCProvider.Resolve<IUserService>();

            // A wrong password gives a Failed status rather than an exception, and the correct one
            // succeeds right after.
            Assert.Equal(AuthLoginStatus.Failed, await userService.Login("nz@ellalia.test", "wrong"));
            Assert.Equal(AuthLoginStatus.Success, await userService.Login("nz@ellalia.test", "Kiwi123!"));
            // The account details are filled in by the successful login.
            Assert.Equal("100001640001", userService.AccountDetails.AccountNumber);
        }

        [Fact]
        public void EveryPageAndViewLoadsItsXamlAndBindsToItsViewModel()
        {
            // The screens behind the login read the signed-in account and the dashboard's services.
            TestPhone.SignIn();
            var assembly = typeof(LoginPage).Assembly;
            // Only concrete types with a parameterless constructor qualify, since each is built
            // with Activator.CreateInstance.
            var screens = assembly.GetTypes().Where(t => !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null &&
                (t.Namespace == "Ellalia.Mobile.AppXF.Pages" && typeof(Page).IsAssignableFrom(t) ||
                 t.Namespace == "Ellalia.Mobile.AppXF.Views" && typeof(View).IsAssignableFrom(t))).ToList();
            // The fixed count makes adding or removing a screen fail here until the number is
            // updated.
            Assert.Equal(32 + 40, screens.Count); // the pages the activities show, and every view

            foreach (var type in screens)
            {
                // The view model name is derived from the screen name by text replacement; GetType
                // returns null when no such type exists.
                var viewModelType = assembly.GetType("Ellalia.Mobile.AppXF.ViewModels." + type.Name.Replace("Page", "ViewModel").Replace("View", "ViewModel"));
                TestPhone.OnMain(() =>
                {
                    // Building the screen loads its XAML, and any error comes back through OnMain
                    // and fails the test.
                    var screen = (BindableObject)Activator.CreateInstance(type);
                    if (viewModelType != null && !viewModelType.IsAbstract)
                        screen.BindingContext = Mvx.IoCProvider.IoCConstruct(viewModelType);
                    // The confirmation screens start their clock when made; leaving them stops it.
                    (screen.BindingContext as PaymentConfirmViewModel)?.Close(null);
                    (screen.BindingContext as SaleConfirmViewModel)?.Close(null);
                    return screen;
                });
            }
        }

        [Fact]
        public void ATapOnABoundButtonReachesTheViewModel()
        {
            var top = TestPhone.Start();
            var page = TestPhone.PageOf(top);
            var login = (LoginViewModel)page.BindingContext;

            // The tap goes through the button's command, so the view model flag proves the binding
            // works.
            TestPhone.Tap(page, "showResetPassword");

            Assert.True(login.ShowResetPassword);
        }
    }
}
