/*
 * Tests of signing in and of the session's life on the test phone: username and password, a
 * third-party account through the browser, a password reset, the server's minimum-version block,
 * logging out, an expired token, a token still valid at start, and failed attempts. StartAtLogin
 * waits until the login screen has settled into one of its two ready states and hands back its
 * view model and page. AppToken reads the token the app holds from its IoC container, and
 * ServerKnows checks the server's token table under the Gate lock, so tests can compare both sides
 * of a session. Tests that change the server's seed or the fake browser's behaviour restore it in
 * finally.
 */
using System.Linq;
using Acr.UserDialogs;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.Services;
using Ellalia.Mobile.AppXF.ViewModels;
using Ellalia.Mobile.Droid.Activities;
using MvvmCross;
using MvvmCross.ViewModels;
using SlideOverKit;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using Application = Android.App.Application;

namespace Ellalia.Tests
{
    public class JobsSignInTests
    {
        /// <summary>
        /// The login screen is ready once login is enabled or, when the app is too old, once the
        /// update label shows; the page comes back through the out parameter.
        /// </summary>
        private static LoginViewModel StartAtLogin(out Page page)
        {
            page = TestPhone.PageOf(TestPhone.WaitForTop<LoginActivity>());
            var login = (LoginViewModel)page.BindingContext;
            TestPhone.WaitFor(() => login.IsLoginButtonEnabled || login.ShowUpdateAppLabel);
            return login;
        }

        /// <summary>
        /// Resolved on each read, so it gives the token held at that moment, which is null after a
        /// logout.
        /// </summary>
        private static string AppToken => Mvx.IoCProvider.Resolve<IUserService>().AccessToken;

        /// <summary>
        /// The lock is held while reading so the token table is not changed meanwhile.
        /// </summary>
        private static bool ServerKnows(string token)
        {
            lock (TestPhone.Server.State.Gate)
                return TestPhone.Server.State.Tokens.ContainsKey(token);
        }

        [Fact]
        public void SignInWithUsernameAndPasswordOpensTheDashboard()
        {
            var dashboard = TestPhone.SignIn();

            Assert.Equal("Kiwi Traders Ltd", TestPhone.ViewModelOf<DashboardViewModel>(dashboard).AccountDetails.AccountName);
            // The login screen is closed just after the dashboard opens.
            TestPhone.WaitFor(() => !Application.ActivityStack.Any(a => a is LoginActivity));
            // The token the app holds is one the server issued and still knows.
            Assert.True(ServerKnows(AppToken));
        }

        [Fact]
        public void SignInWithAThirdPartyAccountGoesThroughTheBrowser()
        {
            // The app is started fresh and stays on the login screen.
            TestPhone.Start();
            StartAtLogin(out var page);

            TestPhone.Tap(page, "facebook");

            var dashboard = TestPhone.WaitForTop<DashboardActivity>();
            // The last URL given to the browser must be an authorize request for the facebook
            // connection, with a ui_locales parameter and ending in "&mobile=true".
            var url = Application.BrowserUrls.Last();
            Assert.Contains("/authorize?", url);
            Assert.Contains("connection=facebook", url);
            Assert.Contains("&ui_locales=", url);
            Assert.EndsWith("&mobile=true", url);
            // The browser sign-in ends with the AU member's account.
            Assert.Equal("au@ellalia.test", TestPhone.ViewModelOf<DashboardViewModel>(dashboard).AccountDetails.Email);
        }

        [Fact]
        public void ResetAForgottenPasswordSendsTheEmail()
        {
            TestPhone.Start();
            var login = StartAtLogin(out var page);

            TestPhone.Tap(page, "showResetPassword");
            TestPhone.OnMain(() => login.ResetEmail = "au@ellalia.test");
            TestPhone.Tap(page, "resetPassword");

            // The reset panel closes straight after the tap, before the confirmation alert.
            Assert.False(login.ShowResetPassword);
            TestPhone.WaitFor(() => UserDialogs.Shown.Any(d => d.Message == AppResource.WeJustSentYouAnEmail));
            // The server's newest ResetPassword record carries the email and the "MyBC"
            // connection.
            var reset = TestPhone.Server.State.Records.Last(r => r.Kind == "ResetPassword").Body;
            Assert.Equal("au@ellalia.test", (string)reset["email"]);
            Assert.Equal("MyBC", (string)reset["connection"]);
        }

        [Fact]
        public void AnAppOlderThanTheServersMinimumMustBeUpdated()
        {
            // The seeded Android minimum version is raised to "99.0" and put back to "1.0" in
            // finally, so later starts are not blocked.
            var android = TestPhone.Server.State.Seed.MinimumVersions.First(v => (string)v["OperatingSystem"] == "Android");
            android["MinimumVersion"] = "99.0";
            try
            {
                TestPhone.Start();
                var login = StartAtLogin(out var page);
                TestPhone.WaitFor(() => login.ErrorMessageLine1 != null);

                Assert.True(login.ShowUpdateAppLabel);
                Assert.Equal(AppResource.Error_VersionNotSupported_Title, login.ErrorMessageLine1);
                // Every sign-in button is untappable while the update is required.
                Assert.All(new[] { "login", "google-oauth2", "facebook", "apple", "windowslive" }, code => Assert.False(TestPhone.CanTap(page, code)));
                TestPhone.OnMain(() => login.Username = "nz@ellalia.test");
                TestPhone.OnMain(() => login.Password = "Kiwi123!");
                // Neither login tap nor the facebook tap does anything: no message and no browser
                // URL.
                var browsed = Application.BrowserUrls.Count;
                TestPhone.Tap(page, "login");
                TestPhone.Tap(page, "facebook");
                Assert.Null(login.MessageLine1);
                Assert.Equal(browsed, Application.BrowserUrls.Count);
                TestPhone.Tap(page, "updateApp");
                // The update button opens the app's Play Store page.
                TestPhone.WaitFor(() => Browser.OpenedUrls.LastOrDefault()?.StartsWith("https://play.google.com/store/apps/details") == true);
            }
            finally
            {
                android["MinimumVersion"] = "1.0";
            }
        }

        [Fact]
        public void LogOutFromTheSideMenuEndsTheSessionAndReturnsToLogin()
        {
            // The cast gives access to SlideMenu, where the side menu's list lives.
            var page = (MenuContainerPage)TestPhone.PageOf(TestPhone.SignIn());
            TestPhone.WaitFor(() => ((DashboardViewModel)page.BindingContext).SideMenuList != null);

            TestPhone.OnMain(() =>
            {
                var menu = TestPhone.Find<ListView>(page.SlideMenu, l => l.ItemsSource != null);
                // The menu's logout item is selected on the main thread; the assignment's value is
                // returned only to fit OnMain.
                return menu.SelectedItem = ((System.Collections.Generic.IEnumerable<SideMenuModel>)menu.ItemsSource).Single(m => m.Code == CodeEnum.logout);
            });

            StartAtLogin(out _);
            // A toast containing the logging-out label was shown, and the app no longer holds a
            // token.
            Assert.Contains(AiForms.Dialogs.Toast.Shown, t => TestPhone.Find<Label>(t, l => l.Text == AppResource.LoggingOutUser) != null);
            Assert.Null(AppToken);
        }

        [Fact]
        public void AnExpiredSessionOnTheServerSendsTheMemberBackToLogin()
        {
            var dashboard = TestPhone.SignIn();
            // Removing the app's token on the server stands in for an expired session; the next
            // call the rewards button makes is refused.
            lock (TestPhone.Server.State.Gate)
                TestPhone.Server.State.Tokens.Remove(AppToken);

            TestPhone.Tap(TestPhone.PageOf(dashboard), "rewards");

            var login = StartAtLogin(out _);
            TestPhone.WaitFor(() => login.ErrorMessageLine1 != null);
            // The login screen shows the timed-out message, and the app has dropped its token.
            Assert.Equal(AppResource.YourLoginTimedOut, login.ErrorMessageLine1);
            Assert.Null(AppToken);
            // The rewards screen's later calls also get a 401; it ends with its own error.
            TestPhone.WaitFor(() => UserDialogs.Shown.Any(d => d.Message == AppResource.Error_Other));
        }

        [Fact]
        public void AValidTokenAtStartSkipsLogin()
        {
            var dashboard = TestPhone.SignIn();

            TestPhone.OnMain(() =>
            {
                // The dashboard is closed and the app's start is reset and run again on the main
                // thread, as on a relaunch; ResetStart is needed before Start runs a second time.
                dashboard.Finish();
                var start = Mvx.IoCProvider.Resolve<IMvxAppStart>();
                start.ResetStart();
                start.Start();
                return true;
            });

            var resumed = TestPhone.WaitForTop<DashboardActivity>();
            // A new dashboard opens from the stored token, and no login screen appears in the
            // stack.
            Assert.NotSame(dashboard, resumed);
            Assert.DoesNotContain(Application.ActivityStack, a => a is LoginActivity);

            // The dashboard's own logout button ends this session too.
            TestPhone.Tap(TestPhone.PageOf(resumed), "logout");
            StartAtLogin(out _);
            Assert.Null(AppToken);
        }

        [Fact]
        public void FailedSignInsShowLoginFailedAndBlankOrInvalidFieldsAreRefused()
        {
            TestPhone.Start();
            var login = StartAtLogin(out var page);

            // Blank fields: nothing happens.
            TestPhone.OnMain(() => login.Username = "nz@ellalia.test");
            TestPhone.Tap(page, "login");
            Assert.Null(login.MessageLine1);
            Assert.Null(login.ErrorMessageLine1);

            TestPhone.OnMain(() => login.Password = "wrong");
            TestPhone.Tap(page, "login");
            // A wrong password gives Login_Failed, and the login button is enabled again for
            // another try.
            TestPhone.WaitFor(() => login.ErrorMessageLine1 == AppResource.Login_Failed);
            Assert.True(login.IsLoginButtonEnabled);

            // The user closes the browser on the sign-in page.
            Application.BrowserCancels = true;
            try
            {
                TestPhone.Tap(page, "google-oauth2");
                TestPhone.WaitFor(() => login.ErrorMessageLine1 == AppResource.Login_Failed);
                // A cancelled browser sign-in leaves the app on the same login page.
                Assert.Same(page, TestPhone.PageOf(TestPhone.WaitForTop<LoginActivity>()));
            }
            finally
            {
                Application.BrowserCancels = false;
            }

            TestPhone.Tap(page, "showResetPassword");
            // An address without a valid form gives the not-valid error, and the reset panel stays
            // open.
            TestPhone.OnMain(() => login.ResetEmail = "not-an-email");
            TestPhone.Tap(page, "resetPassword");
            Assert.Equal(AppResource.Error_Email_NotValid, login.ResetEmailError);
            Assert.True(login.ShowResetPassword);
        }
    }
}
