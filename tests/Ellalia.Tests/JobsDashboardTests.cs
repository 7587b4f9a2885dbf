/*
 * These tests drive the signed-in dashboard on the simulated phone through TestPhone, checking its
 * carousel tiles, the balance subtitle, the side menu and where each link or tile leads. Every
 * test starts from a fresh SignIn, while the server seed, Settings and the lists that record
 * opened URLs are shared by all tests in the process. Test parallelization is switched off for the
 * assembly, so that sharing is sequential. A test that edits the seed puts it back in a finally
 * block so later sign-ins see the usual data. Browser.OpenedUrls is cleared under its lock before
 * counting, because earlier tests leave entries in it.
 */
using System;
using System.Linq;
using Ellalia.Mobile.AppXF.Constants;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Extensions;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.Pages;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.Services;
using Ellalia.Mobile.AppXF.ViewModels;
using Ellalia.Mobile.AppXF.Views;
using Ellalia.Mobile.Droid.Activities;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using Xamarin.Essentials;
using Xunit;

namespace Ellalia.Tests
{
    public class JobsDashboardTests
    {
        // Payments in other tests move the member's funds on the server.
        private static string NzBalance => TestPhone.Member("nz@ellalia.test") is var m ? m.Money(m.Balance) : null;

        [Fact]
        public void TheDashboardShowsTilesBalanceAndTheSideMenuByFeaturesAndRefreshesTheLocalData()
        {
            // Caches older than a day: the dashboard refreshes countries and languages from the server.
            Settings.CountriesLastRequestDate = Settings.LanguagesLastRequestDate = DateTime.MinValue;
            // The no-argument SignIn is checked against the nz member's balance further down.
            var page = (DashboardPage)TestPhone.PageOf(TestPhone.SignIn());
            var dashboard = (DashboardViewModel)page.BindingContext;

            // This member gets six main buttons and so the six-button view, while the za member
            // below gets five.
            Assert.Equal(6, dashboard.MenuButtonCount);
            Assert.NotNull(TestPhone.Find<SixMainButtonView>(page, _ => true));
            // The order is pinned exactly, and index 1 is the showAccount tile whose subtitle
            // carries the balance.
            Assert.Equal(new[] { "rewards", "showAccount", "holiday", "property", "goShopping", "nearMe", "seehow" }, dashboard.Promotions.Select(p => p.ViewCode));
            // The balance is polled for because the tiles can be shown before it has arrived.
            TestPhone.WaitFor(() => dashboard.Promotions[1].SubTitle == NzBalance);
            var database = Mvx.IoCProvider.Resolve<IDatabaseService>();
            // Both request dates were reset above, so the dashboard has to fetch from the server;
            // country 64 with its server sale limit shows the local table was overwritten.
            TestPhone.WaitFor(() => database.GetAll<VELLELORLanguage>().Any(l => l.Name == "English (NZ)") &&
                                    database.GetAll<VELLELORCountry>().Any(c => c.CountryId == 64 && c.SaleLimit == 10000) &&
                                    database.GetAll<VELLELORCategory>().Any(c => c.DisplayName == "Food & Drink"));

            // The same trigger opens and, at the second tap, closes the slide menu.
            TestPhone.Tap(page.SlideMenu, "sideMenuTrigger");
            Assert.True(page.SlideMenu.IsShown);
            // The menu list is built asynchronously, so the test waits until a known entry is
            // present before it reads the codes.
            TestPhone.WaitFor(() => dashboard.SideMenuList?.Any(m => m.Code == CodeEnum.myStatement) == true);
            var codes = dashboard.SideMenuList.Select(m => m.Code).ToList();
            // Only the first eight codes are pinned, and entries after them, such as the link
            // items, may change order.
            Assert.Equal(new[] { CodeEnum.showAccount, CodeEnum.myStatement, CodeEnum.showFavourites, CodeEnum.directory, CodeEnum.wallet, CodeEnum.search, CodeEnum.marketplace, CodeEnum.bRewards }, codes.Take(8));
            Assert.DoesNotContain(CodeEnum.showMembersPLUS, codes);
            // Link entries are matched by their link text, not by a code.
            Assert.Contains(dashboard.SideMenuList, m => m.Name == MenuLinks.WhatsOn.ToLinkText());
            TestPhone.Tap(page.SlideMenu, "sideMenuTrigger");
            Assert.False(page.SlideMenu.IsShown);

            // A language change elsewhere rebuilds the tiles, with the balance fetched again, and the menu.
            var tiles = dashboard.Promotions;
            var menu = dashboard.SideMenuList;
            // OnMain takes a function, so the publish is wrapped and returns a dummy true; the
            // message is published on the main thread.
            TestPhone.OnMain(() => { Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new DashboardMessage(this)); return true; });
            // Reference inequality proves both collections were replaced rather than edited in
            // place.
            TestPhone.WaitFor(() => dashboard.Promotions != tiles && dashboard.SideMenuList != menu);
            // After the rebuild the balance subtitle has to be filled again from the server.
            TestPhone.WaitFor(() => dashboard.Promotions[1].SubTitle == NzBalance);
        }

        [Fact]
        public void ShowAccountOpensTheAccountDetailsFromTheServer()
        {
            var page = TestPhone.PageOf(TestPhone.SignIn());

            TestPhone.Tap(page, "showAccount");

            // Waits until the account detail activity is on top, then reads its view model.
            var account = TestPhone.ViewModelOf<AccountDetailViewModel>(TestPhone.WaitForTop<AccountDetailActivity>());
            // Points are set last, after the credit limit.
            TestPhone.WaitFor(() => account.Points != 0);
            Assert.Equal("KIWI TRADERS LTD", account.AccountName);
            Assert.Equal("Anna Smith", account.Username);
            // The raw account number 100001640001 is shown in groups of four.
            Assert.Equal("1000 0164 0001", account.AccountNumber);
            Assert.Equal(NzBalance, account.AvailableFunds);
            Assert.Equal("T$2,000.00", account.CreditLimit);
            Assert.True(account.ShowPoints);
            Assert.Equal(1200, account.Points);
        }

        [Fact]
        public void PartnerAndInformationLinksOpenTheServersUrlsInTheBrowser()
        {
            var activity = TestPhone.SignIn("au@ellalia.test", "Roo123!");
            var dashboard = TestPhone.ViewModelOf<DashboardViewModel>(activity);
            // The URL list is cleared under its lock so that the count below only sees this test's
            // taps.
            lock (Browser.OpenedUrls) Browser.OpenedUrls.Clear();

            // Three tiles and then five menu links give the eight URLs awaited below.
            foreach (var tile in new[] { "holiday", "property", "seehow" })
                TapTile(dashboard, tile);
            foreach (var link in new[] { MenuLinks.WhatsOn, MenuLinks.TermsAndConditions, MenuLinks.Travel, MenuLinks.RealEstate, MenuLinks.MembersPlus })
                TestPhone.PickSideMenu(activity, m => m.Name == link.ToLinkText());

            TestPhone.WaitFor(() => Browser.OpenedUrls.Count == 8);
            // The tiles open travel, real-estate and see-how in tap order, then the links add
            // whats-on, terms, travel, real-estate and members-plus; the au member has a
            // MembersPlus menu entry to pick.
            Assert.Equal(new[] { "travel", "real-estate", "see-how", "whats-on", "terms", "travel", "real-estate", "members-plus" }.Select(p => "https://www.ellalia.test/" + p),
                Browser.OpenedUrls);
        }

        [Fact]
        public void TheMarketplaceTilesOpenGoShoppingAndTheNearMeSearchWithTheToken()
        {
            var activity = TestPhone.SignIn();
            var dashboard = TestPhone.ViewModelOf<DashboardViewModel>(activity);
            // The signed-in member's token, which both marketplace URLs carry as the _d query
            // value.
            var token = Mvx.IoCProvider.Resolve<IUserService>().GetAuthToken();

            TapTile(dashboard, "goShopping");
            // goShopping leaves the app for the browser.
            TestPhone.WaitFor(() => Browser.OpenedUrls.LastOrDefault() == UrlConstants.MarketplaceGoShoppingUrl + "/?_d=" + token);

            TapTile(dashboard, "nearMe");
            // nearMe stays in the app and opens the in-app web view on the search URL.
            var web = TestPhone.ViewModelOf<InAppWebDisplayViewModel>(TestPhone.WaitForTop<InAppWebDisplayActivity>());
            Assert.Equal(UrlConstants.MarketplaceSearchUrl + "/?_d=" + token, web.WebUrl);
            Assert.Equal(AppResource.NearMeCaps, web.HeaderTitle);
        }

        [Fact]
        public void OtherCountriesGetFiveTilesNoMarketplaceAndEmptyLinksOpenNothing()
        {
            var activity = TestPhone.SignIn("za@ellalia.test", "Cape123!");
            var page = TestPhone.PageOf(activity);
            var dashboard = (DashboardViewModel)page.BindingContext;

            // The za member gets five tiles, with goShopping and nearMe absent.
            Assert.Equal(5, dashboard.MenuButtonCount);
            Assert.NotNull(TestPhone.Find<FiveMainButtonView>(page, _ => true));
            Assert.Equal(new[] { "rewards", "showAccount", "holiday", "property", "seehow" }, dashboard.Promotions.Select(p => p.ViewCode));
            // For this member the first tile's button reads refer-a-business.
            Assert.Equal(AppResource.ReferABusinessCAPS, dashboard.Promotions[0].ButtonText);
            TestPhone.WaitFor(() => dashboard.SideMenuList != null);
            var codes = dashboard.SideMenuList.Select(m => m.Code).ToList();
            Assert.DoesNotContain(CodeEnum.myStatement, codes);
            Assert.DoesNotContain(CodeEnum.wallet, codes);
            Assert.DoesNotContain(CodeEnum.marketplace, codes);
            Assert.DoesNotContain(CodeEnum.showMembersPLUS, codes);

            // The server gives no travel link: the tile opens nothing.
            var links = TestPhone.Server.State.Seed.Links;
            // Seed links are keyed by their "Code" value, and this entry is removed for the run of
            // the try block.
            var travel = links.First(l => (string)l["Code"] == "Mobile.Travel");
            links.Remove(travel);
            try
            {
                // A fresh sign-in makes the dashboard load its links again from the edited seed.
                activity = TestPhone.SignIn("za@ellalia.test", "Cape123!");
                lock (Browser.OpenedUrls) Browser.OpenedUrls.Clear();
                TapTile(TestPhone.ViewModelOf<DashboardViewModel>(activity), "holiday");
                TapTile(TestPhone.ViewModelOf<DashboardViewModel>(activity), "seehow");
                // Only the seehow tap yields a URL, since the holiday tile now has no link.
                TestPhone.WaitFor(() => Browser.OpenedUrls.Count == 1);
                Assert.Equal("https://www.ellalia.test/see-how", Browser.OpenedUrls.Single());
            }
            finally
            {
                // Restores the shared seed even if an assertion failed, so later sign-ins see the
                // travel link again.
                links.Add(travel);
            }
        }

        /// <summary>
        /// Taps the button of a carousel tile, which runs the page's command with the tile's code.
        /// </summary>
        private static void TapTile(DashboardViewModel dashboard, string code)
        {
            // Runs on the main thread; Single throws if the dashboard has no tile with that code.
            TestPhone.OnMain(() =>
            {
                var tile = dashboard.Promotions.Single(p => p.ViewCode == code);
                dashboard.MainMenuButtonCommand.Execute(tile.ViewCode);
                return true;
            });
        }
    }
}
