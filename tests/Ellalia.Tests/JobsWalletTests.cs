/*
 * Drives the signed-in app through its eVoucher wallet against the local backend, checking both
 * the view models and the server's seeded state. OpenWallet fixes the phone's position in
 * Auckland, signs in, picks the wallet in the dashboard side menu and waits for the list to load.
 * OpenDetails builds on it by opening the nearest card. Voucher(id) reads the server's seed both
 * for expected values and, in one test, to change a description that a finally block then
 * restores. Screen actions run on the main thread through TestPhone.OnMain or Tap, and
 * asynchronous loads are awaited by polling with WaitFor.
 */
using System.Linq;
using Android.App;
using Android.Gms.Location;
using Ellalia.Mobile.AppXF.Constants;
using Acr.UserDialogs;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.Services;
using Ellalia.Mobile.AppXF.ViewModels;
using Ellalia.Mobile.Droid.Activities;
using EllaliaApi;
using MvvmCross;
using Xamarin.Essentials;
using Xunit;

namespace Ellalia.Tests
{
    public class JobsWalletTests
    {
        /// <summary>
        /// The state of the one server TestPhone starts for the whole process, so a redemption made
        /// here stays for later tests; balances are therefore read from it at run time.
        /// </summary>
        private static EllaliaApi.State Server => TestPhone.Server.State;

        // The member stands in Auckland, signs in and picks "eVoucher" in the side menu.
        private static (Activity Top, VouchersViewModel Wallet) OpenWallet(string username = "nz@ellalia.test", string password = "Kiwi123!")
        {
            // The position is set before signing in so that wallet distances are measured from
            // Auckland: about 1–3 km to Ponsonby Cafe and 480–500 km to Wellington Bistro, as the
            // tests assert.
            LocationServices.Position = new Android.Locations.Location("gps") { Latitude = -36.85, Longitude = 174.76 };
            var dashboard = TestPhone.SignIn(username, password);
            // The wallet sorts and labels cards by distance, so opening it before the location
            // service has a fix would give no distances.
            TestPhone.WaitFor(() => Mvx.IoCProvider.Resolve<ILocationService>().GetLocation() != null);
            TestPhone.PickSideMenu(dashboard, m => m.Code == CodeEnum.wallet);
            var top = TestPhone.WaitForTop<VouchersActivity>();
            var wallet = TestPhone.ViewModelOf<VouchersViewModel>(top);
            // Both conditions are needed: loading must end, and a null list would mean nothing was
            // fetched. An empty wallet still passes, because its list is empty, not null.
            TestPhone.WaitFor(() => !wallet.IsLoadingWallet && wallet.WalletList != null);
            return (top, wallet);
        }

        /// <summary>
        /// First throws if no seeded voucher has that id, which fails the test at once.
        /// </summary>
        private static Voucher Voucher(string id) => Server.Seed.Vouchers.First(v => v.Id == id);

        /// <summary>
        /// Formats with invariant N2 to match the app's balance text, for example 1234.5 gives
        /// "$1,234.50".
        /// </summary>
        private static string Money(decimal amount) => "$" + amount.ToString("N2", System.Globalization.CultureInfo.InvariantCulture);

        // A tap on the wallet's first card (Ponsonby Cafe, the nearest) opens its details.
        private static (Activity Top, VoucherDetailsViewModel Details) OpenDetails()
        {
            var (_, wallet) = OpenWallet();
            // The lambda returns true only because OnMain needs a result; the command must run on
            // the main thread as a real tap would.
            TestPhone.OnMain(() => { wallet.GoToDetailsCommand.Execute(wallet.WalletList[0]); return true; });
            var top = TestPhone.WaitForTop<VoucherDetailsActivity>();
            return (top, TestPhone.ViewModelOf<VoucherDetailsViewModel>(top));
        }

        [Fact]
        public void TheWalletListsVouchersByDistanceAndSearchesFlipsBuysAndMaps()
        {
            var (top, wallet) = OpenWallet();
            var page = TestPhone.PageOf(top);

            // The order checks that the list is sorted nearest first.
            Assert.Equal(new[] { "Ponsonby Cafe", "Wellington Bistro" }, wallet.WalletList.Select(v => v.MerchantName));
            Assert.InRange(wallet.WalletList[0].Distance, 1, 3);
            Assert.InRange(wallet.WalletList[1].Distance, 480, 500);
            // The card shows the distance in the units the member chose.
            var units = Mvx.IoCProvider.Resolve<IUserSettingsService>().UserDistanceType;
            // TemplatedItems[1] is the cell built for the second card, Wellington Bistro; it is
            // read on the main thread because it belongs to the UI.
            var shown = TestPhone.OnMain(() => ((Xamarin.Forms.ViewCell)TestPhone.Find<Xamarin.Forms.ListView>(page, _ => true).TemplatedItems[1]).View);
            // The label must match both the formatted distance and the unit suffix, so a wrong
            // unit fails even when the number is right.
            Assert.NotNull(TestPhone.Find<Xamarin.Forms.Label>(shown, l => l.Text == wallet.WalletList[1].Distance.FormatDistance() && l.Text.EndsWith(units.ShortName)));

            // "bistro" matching "Wellington Bistro" shows that the search ignores case.
            TestPhone.OnMain(() => wallet.SearchBarText = "bistro");
            Assert.Equal("Wellington Bistro", Assert.Single(wallet.WalletList).MerchantName);
            // The "clear" button empties the search, which must bring back both cards.
            TestPhone.Tap(page, "clear");
            Assert.Equal(2, wallet.WalletList.Count);

            // The card is taken from the list only after the reload, so the flip acts on the item
            // now shown.
            TestPhone.OnMain(() => { wallet.ReloadCommand.Execute(null); return true; });
            TestPhone.WaitFor(() => !wallet.IsRefreshing);
            var card = wallet.WalletList[0];
            TestPhone.OnMain(() => { wallet.FlipCardCommand.Execute(card); return true; });
            // Flipping fetches credit info; the balance is checked only once that load ends.
            TestPhone.WaitFor(() => !wallet.IsLoadingCreditExpiry);
            Assert.True(card.IsFlipped);
            Assert.Equal(Money(Voucher("mc1").Balance), card.CreditInfo.CurrentBalanceFormatted);

            TestPhone.Tap(page, "middle");
            // Only the prefix and the "/?_d=" query start are checked; the rest of the query is
            // not.
            TestPhone.WaitFor(() => Browser.OpenedUrls.LastOrDefault()?.StartsWith(UrlConstants.MarketplaceeVoucherUrl + "/?_d=") == true);
            // "right" opens the directories map, which is awaited on the next line.
            TestPhone.Tap(page, "right");

            // On the map, a voucher pin's window opens that merchant's voucher details.
            var map = TestPhone.Find<Xamarin.Forms.Maps.Map>(TestPhone.PageOf(TestPhone.WaitForTop<DirectoriesMapActivity>()), _ => true);
            // Pins and the visible region arrive asynchronously; tapping before the pin exists
            // would make First throw.
            TestPhone.WaitFor(() => map.VisibleRegion != null && map.Pins.Any(p => p.Label == "Wellington Bistro"));
            // SendInfoWindowClick acts as the member tapping the pin's info window.
            TestPhone.OnMain(() => map.Pins.First(p => p.Label == "Wellington Bistro").SendInfoWindowClick());
            var details = TestPhone.ViewModelOf<VoucherDetailsViewModel>(TestPhone.WaitForTop<VoucherDetailsActivity>());
            Assert.Equal("Wellington Bistro", details.CurrentMerchantCredit.MerchantName);
        }
    
        [Fact]
        public void VoucherDetailsShowTheMerchantItsLimitAndContacts()
        {
            var (top, details) = OpenDetails();
            var page = TestPhone.PageOf(top);

            Assert.Equal("Ponsonby Cafe", details.CurrentMerchantCredit.MerchantName);
            // The description keeps its HTML markup as the server sends it.
            Assert.Equal("Redeem for <b>any</b> menu item.", details.FullDescription);
            Assert.Equal(Money(Voucher("mc1").Balance), details.CurrentBalanceFormatted);
            // The member's 5000 plus the credit reach the 200 cap, so the cap is the limit.
            Assert.Equal(string.Format(AppResource.WalletDetails_RedeemMaxAmount, ViewHelper.FormatTradeCurrency(200m, false)), details.RedeemMaxAmount);
            Assert.Equal("120 Ponsonby Rd, Auckland", details.GeocodedAddress);
            Assert.InRange(details.CurrentMerchantCredit.Distance, 1, 3);

            // CanTap requires the button to be enabled and the button and every parent to be
            // visible.
            Assert.True(TestPhone.CanTap(page, "callPhone"));
            TestPhone.Tap(page, "callPhone");
            TestPhone.WaitFor(() => PhoneDialer.DialedNumbers.LastOrDefault() == "093333333");
            TestPhone.Tap(page, "showMap");
            TestPhone.WaitFor(() => Map.Opened.LastOrDefault().Options?.Name == "120 Ponsonby Rd, Auckland");
            TestPhone.Tap(page, "right");
            // "right" on the details screen opens this voucher's own marketplace page.
            TestPhone.WaitFor(() => Browser.OpenedUrls.LastOrDefault() == "https://market.ellalia.test/p/mc1");
            TestPhone.Tap(page, "back");

            // Wellington Bistro has no contact: its balance, but no call or email button to tap. Its
            // description ends with a stray closing link tag, which is dropped.
            var wallet = TestPhone.ViewModelOf<VouchersViewModel>(TestPhone.WaitForTop<VouchersActivity>());
            // The seed is changed before the details are opened so that their load fetches the new
            // text. The finally block restores it because the server is shared with later tests.
            Voucher("mc2").FullDescription = "Three courses.</a>";
            try
            {
                TestPhone.OnMain(() => { wallet.GoToDetailsCommand.Execute(wallet.WalletList[1]); return true; });
                page = TestPhone.PageOf(TestPhone.WaitForTop<VoucherDetailsActivity>());
                details = (VoucherDetailsViewModel)page.BindingContext;
                // The description arrives after the page opens, so it is polled rather than
                // asserted at once.
                TestPhone.WaitFor(() => details.FullDescription == "Three courses.");
            }
            finally
            {
                Voucher("mc2").FullDescription = "Three courses.";
            }
            Assert.Equal("Wellington Bistro", details.CurrentMerchantCredit.MerchantName);
            Assert.Equal(Money(Voucher("mc2").Balance), details.CurrentBalanceFormatted);
            // Both buttons must be untappable, whether hidden or disabled.
            Assert.False(TestPhone.CanTap(page, "callPhone") || TestPhone.CanTap(page, "email"));
        }

        [Fact]
        public void RedeemingLowersTheBalanceOnTheServerAndOnScreen()
        {
            var (top, details) = OpenDetails();
            var page = TestPhone.PageOf(top);
            // The balance is read now rather than taken from the seed, since earlier tests may
            // already have lowered it.
            var balance = Voucher("mc1").Balance;

            TestPhone.OnMain(() => details.RedeemAmount = "20");
            TestPhone.Tap(page, "redeemNow");
            // "redeemNow" only opens the confirmation popup; nothing is sent until
            // "confirmRedeem".
            Assert.True(details.ShowPopup && details.ShowConfirmRedeemView);
            TestPhone.Tap(page, "confirmRedeem");

            TestPhone.WaitFor(() => details.ShowRedemptionSuccessView);
            // The server balance drops by exactly the 20 entered, and the screen shows the same
            // figure.
            Assert.Equal(balance - 20, Voucher("mc1").Balance);
            Assert.Equal(Money(balance - 20), details.CurrentBalanceFormatted);
            // After success the amount field is cleared.
            Assert.Equal("", details.RedeemAmount);
        }

        [Fact]
        public void TheHistoryListsTheVouchersTransactionsFromTheServer()
        {
            var (top, _) = OpenDetails();

            TestPhone.Tap(TestPhone.PageOf(top), "showTransactions");

            var history = TestPhone.ViewModelOf<VoucherTransactionsViewModel>(TestPhone.WaitForTop<VoucherTransactionsActivity>());
            TestPhone.WaitFor(() => !history.IsLoadingList);
            // Expected order is newest first, and the tuples compare description and amount
            // pairwise in that order.
            var expected = Voucher("mc1").Transactions.OrderByDescending(t => t.TransactionDate).ToList();
            Assert.Equal(expected.Select(t => (t.Description, t.Amount)), history.MerchantTransactions.Select(t => (t.Description, t.Amount)));
            // Requires at least one redemption, recorded as a negative amount.
            Assert.Contains(history.MerchantTransactions, t => t.Description == "Redeemed" && t.Amount < 0);
        }

        [Fact]
        public void ARedemptionOfNothingOrAboveTheBalanceIsRefused()
        {
            var (top, details) = OpenDetails();
            var page = TestPhone.PageOf(top);
            var balance = Voucher("mc1").Balance;

            TestPhone.OnMain(() => details.RedeemAmount = "0");
            TestPhone.Tap(page, "redeemNow");
            // A zero amount is refused before the popup opens, with a dialog titled by the
            // resource.
            Assert.False(details.ShowPopup);
            Assert.Equal(AppResource.WalletDetails_EnterAnAmountTitle, UserDialogs.Shown.Last().Title);

            // 5000 passes the screen's own check and reaches the confirm step; the refusal comes
            // after confirmation.
            TestPhone.OnMain(() => details.RedeemAmount = "5000");
            TestPhone.Tap(page, "redeemNow");
            TestPhone.Tap(page, "confirmRedeem");
            // The flag is read on the main thread because the popup's state is set there.
            TestPhone.WaitFor(() => TestPhone.OnMain(() => details.ShowRedemptionFailedView));
            Assert.False(details.ShowRedemptionSuccessView);
            // The refusal is the popup's title, formatted, and shown only there.
            Assert.Equal(details.RedemptionFailedDescription, details.PopupTitleHeader);
            // The failure text must have its placeholder filled in, not shown raw.
            Assert.DoesNotContain("{0}", details.PopupTitleHeader);
            var title = TestPhone.OnMain(() => TestPhone.Find<Xamarin.Forms.Label>(page, l => l.Text == details.PopupTitleHeader));
            // The refusal text may appear on only one label, the popup title.
            Assert.Null(TestPhone.OnMain(() => TestPhone.Find<Xamarin.Forms.Label>(page, l => l.Text == title.Text && l != title)));
            // A refused redemption leaves the server balance unchanged.
            Assert.Equal(balance, Voucher("mc1").Balance);
        }

        [Fact]
        public void TheWalletIsListedOnlyInNzAndAuAndShowsWhenItIsEmptyOrMissesASearch()
        {
            var dashboard = TestPhone.ViewModelOf<DashboardViewModel>(TestPhone.SignIn("za@ellalia.test", "Cape123!"));
            TestPhone.WaitFor(() => dashboard.SideMenuList?.Count > 0);
            // A member outside NZ and AU gets no wallet entry once the side menu has loaded.
            Assert.DoesNotContain(dashboard.SideMenuList, m => m.Code == CodeEnum.wallet);

            var (_, empty) = OpenWallet("basic@ellalia.test", "Tui123!");
            Assert.Empty(empty.WalletList);
            Assert.False(empty.RightMenuEnabled);
            Assert.Equal(AppResource.WalletView_EmptyWallet, empty.EmptyResultMessage);

            var (_, wallet) = OpenWallet();
            TestPhone.OnMain(() => wallet.SearchBarText = "no such merchant");
            // A search that matches nothing sets the list to null, not to an empty list, and the
            // right menu is disabled as for an empty wallet.
            Assert.Null(wallet.WalletList);
            Assert.False(wallet.RightMenuEnabled);
        }
    }
}
