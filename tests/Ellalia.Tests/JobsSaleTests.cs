/*
 * Tests of the sell flow, run through the app against an in-process server. A QR sale is claimed
 * and paid by posting to the server's online transaction routes as a second member
 * (CustomerPosts), so that member plays the customer's phone. The manual path enters a customer
 * from the address book or by typed card number, then confirms and pays. Tests capture both
 * members' balances before a sale and compare them afterwards. Tests whose sale screen polls its
 * transaction end with LetTheLastLookupEnd, so that lookup finishes before the next test's app
 * starts.
 */
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using Android.App;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.ViewModels;
using Ellalia.Mobile.Droid.Activities;
using EllaliaApi;
using Xamarin.Forms;
using Xunit;

namespace Ellalia.Tests
{
    public class JobsSaleTests
    {
        /// <summary>
        /// Re-read on every access; tests change the server's lists in place, inside the Gate lock.
        /// </summary>
        private static EllaliaApi.State Server => TestPhone.Server.State;

        // The customer's phone: a second member's calls to the server's routes.
        private static void CustomerPosts(string username, string route, int transactionId)
        {
            // A fresh client for each call, disposed when the method returns.
            using var client = new HttpClient();
            // Server.Issue makes a bearer token for the given member, so the server treats the
            // post as coming from that member.
            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + Server.Issue(TestPhone.Member(username)));
            // The body serialises as {"TransactionId": id}; .Result blocks until the reply, and
            // EnsureSuccessStatusCode throws on a non-success status, which fails the test.
            client.PostAsJsonAsync(TestPhone.Server.HttpUrl + "/api/Online/Transaction/" + route, new { TransactionId = transactionId }).Result.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Defaults to the NZ member; signs in and taps "sell" on the dashboard.
        /// </summary>
        private static (Activity Top, ProcessSaleViewModel Sale) OpenSale(string username = "nz@ellalia.test", string password = "Kiwi123!")
        {
            TestPhone.Tap(TestPhone.PageOf(TestPhone.SignIn(username, password)), "sell");
            var top = TestPhone.WaitForTop<ProcessSaleActivityActivity>();
            return (top, TestPhone.ViewModelOf<ProcessSaleViewModel>(top));
        }

        private static (Activity Top, SaleManualEntryViewModel Entry) OpenManualEntry()
        {
            // The sale view model is dropped; only the sell screen's manual-sale button is needed.
            var (top, _) = OpenSale();
            TestPhone.Tap(TestPhone.PageOf(top), "manualSale");
            top = TestPhone.WaitForTop<SaleManualEntryActivity>();
            return (top, TestPhone.ViewModelOf<SaleManualEntryViewModel>(top));
        }

        [Fact]
        public void AQrSaleIsClaimedAndPaidByTheCustomer()
        {
            var (top, sale) = OpenSale();
            var page = TestPhone.PageOf(top);
            var (merchant, customer) = (TestPhone.Member("nz@ellalia.test"), TestPhone.Member("au@ellalia.test"));
            // Balances are captured before the sale so the asserts can check that exactly the sale
            // amount moved.
            var (merchantBalance, customerBalance) = (merchant.Balance, customer.Balance);

            // Amount is typed text, not a number.
            TestPhone.OnMain(() => sale.Amount = "25");
            TestPhone.Tap(page, "update");
            // The QR code is published on the main thread just after IsQrCodeAvailable turns on.
            TestPhone.WaitFor(() => TestPhone.OnMain(() => sale.IsQrCodeAvailable));
            // The QR fields are separated by '|' and the third one is the transaction id; for
            // "BCQR|bc1.0|7|NZD|25|…", Split('|')[2] is "7".
            var id = int.Parse(sale.QrCode.Split('|')[2]);
            // The whole code is prefix, version, id, currency, amount, merchant account number and
            // merchant name in capitals.
            Assert.Equal($"BCQR|bc1.0|{id}|NZD|25|100001640001|KIWI TRADERS LTD", sale.QrCode);
            // Manual entry is hidden while a QR code is showing.
            Assert.False(sale.ShowManualEntryNavigation);
            Assert.Equal("waiting for scan", sale.StatusText);

            // Posting to Update as the AU member claims the sale; the sell screen then shows the
            // customer's name and waits for payment.
            CustomerPosts("au@ellalia.test", "Update", id);
            TestPhone.WaitFor(() => sale.StatusText == "waiting for payment");
            Assert.Equal("BEN JONES", sale.CustomerName);
            Assert.Equal(AppResource.Sell_AmountBeingPaid.ToUpper(), sale.AccountNameTitle);

            // Posting to Process pays it; the status then carries the auth number the server gave
            // the transaction.
            CustomerPosts("au@ellalia.test", "Process", id);
            TestPhone.WaitFor(() => sale.IsPaymentCompleted && sale.StatusText.StartsWith("AUTH: "));
            var auth = Server.Transactions.First(t => t.Id == id).AuthNumber;
            Assert.Equal($"AUTH: {auth}", sale.StatusText);
            Assert.True(sale.ShowTick);
            Assert.Equal("EMAIL", sale.RightButtonText);
            // Both balances moved by exactly 25, in opposite directions.
            Assert.Equal(merchantBalance + 25, merchant.Balance);
            Assert.Equal(customerBalance - 25, customer.Balance);
            // The right-hand button is tapped through its own parameter, whatever it is, and it
            // opens the transaction notification screen.
            TestPhone.Tap(page, sale.RightButtonParameter);
            TestPhone.WaitForTop<TransactionNotificationActivity>();
            LetTheLastLookupEnd();
        }

        [Fact]
        public void ACustomerPickedFromTheAddressBookIsTakenToTheSaleConfirmation()
        {
            // The entry is added under Gate; ++Server.LastId gives it a fresh id, and its owner is
            // the NZ merchant's account number.
            lock (Server.Gate)
                Server.AddressBook.Add(new AddressBookEntry { Id = ++Server.LastId, Owner = "100001640001", AddressBookTypeId = 2, AccountOrCardNumber = "6100000000000021", MemberName = "Harbour Cafe Pty Ltd" });
            var (top, entry) = OpenManualEntry();

            TestPhone.Tap(TestPhone.PageOf(top), "addressBook");
            var book = TestPhone.ViewModelOf<UserAddressBookViewModel>(TestPhone.WaitForTop<UserAddressBookActivity>());
            // The ?. makes the comparison false while the list is still null, so the wait keeps
            // polling.
            TestPhone.WaitFor(() => book.AddressBookList?.Count > 0);
            // Choosing an entry returns the app to the manual entry screen with that customer
            // filled in.
            TestPhone.OnMain(() => book.SelectedAddressBook = book.AddressBookList.First(a => a.AccountOrCardNumber == "6100000000000021"));
            TestPhone.WaitForTop<SaleManualEntryActivity>();
            Assert.Equal("Harbour Cafe Pty Ltd", entry.AccountName);
            // The add-to-address-book checkbox is disabled for a customer already in the book.
            Assert.False(entry.CheckBoxEnabled);

            TestPhone.OnMain(() => entry.Amount = "12.50");
            TestPhone.Tap(TestPhone.PageOf(top), "next");
            var confirm = TestPhone.ViewModelOf<SaleConfirmViewModel>(TestPhone.WaitForTop<SaleConfirmActivity>());
            // The accept checkbox shows once the confirmation has loaded its customer.
            TestPhone.WaitFor(() => confirm.ShowAcceptCheckBox);
            Assert.Equal("Harbour Cafe Pty Ltd", confirm.MemberName);
        }

        [Fact]
        public void ATypedCardSaleIsConfirmedPaidAndSavedToTheAddressBook()
        {
            var (top, entry) = OpenManualEntry();
            var (merchant, customer) = (TestPhone.Member("nz@ellalia.test"), TestPhone.Member("za@ellalia.test"));
            var (merchantBalance, customerBalance) = (merchant.Balance, customer.Balance);
            // The card number is typed with spaces.
            TestPhone.OnMain(() => entry.AccountNumber = "2700 0000 0000 0031");
            // The name is typed in lower case, yet the confirmation shows it as "Cape Crafts CC".
            TestPhone.OnMain(() => entry.AccountName = "cape crafts cc");
            TestPhone.OnMain(() => entry.Amount = "40");
            // Asking to save the customer is what later puts the ZA member's card in the
            // merchant's address book.
            TestPhone.OnMain(() => entry.AddToAddressBook = true);
            TestPhone.Tap(TestPhone.PageOf(top), "next");

            top = TestPhone.WaitForTop<SaleConfirmActivity>();
            var confirm = TestPhone.ViewModelOf<SaleConfirmViewModel>(top);
            TestPhone.WaitFor(() => confirm.ShowAcceptCheckBox);
            Assert.Equal("Cape Crafts CC", confirm.MemberName);
            // The right menu stays disabled until the sale is paid.
            Assert.False(confirm.RightMenuEnabled);
            TestPhone.OnMain(() => confirm.Accepted = true);
            TestPhone.Tap(TestPhone.PageOf(top), "pay");

            TestPhone.WaitFor(() => TestPhone.OnMain(() => confirm.ShowCompletedTick));
            // The merchant's newest transaction is the sale just paid, and its auth number is the
            // code the screen shows.
            var sale = Server.Transactions.Last(t => t.Merchant == merchant);
            Assert.Equal(sale.AuthNumber.ToString(), confirm.AuthorizationCode);
            Assert.Equal(AppResource.Common_Congratulations.ToUpper(), confirm.PleaseConfirmText);
            Assert.Equal(AppResource.PayConfirm_AddressBookUpdated.ToUpper(), confirm.StatusMessage);
            Assert.True(confirm.CenterMenuEnabled);
            Assert.Equal(merchantBalance + 40, merchant.Balance);
            Assert.Equal(customerBalance - 40, customer.Balance);
            // The saved entry links the merchant's account to the customer's card number.
            Assert.Contains(Server.AddressBook, a => a.Owner == merchant.AccountNumber && a.AccountOrCardNumber == customer.CardNumber && a.AddressBookTypeId == 2);
            Assert.Equal("", entry.AccountNumber); // the entry screen is cleared for the next sale
        }

        [Fact]
        public void TheSaleScreenRefusesMembersWithoutTheFeatureBadAmountsAndALostTransaction()
        {
            // The basic member lacks the sell feature, so "sell" opens the feature-not-available
            // screen named "PROCESS SALE".
            TestPhone.Tap(TestPhone.PageOf(TestPhone.SignIn("basic@ellalia.test", "Tui123!")), "sell");
            Assert.Equal("PROCESS SALE", TestPhone.ViewModelOf<FeatureNotAvailableViewModel>(TestPhone.WaitForTop<FeatureNotAvailableActivity>()).FeatureName);

            var (top, sale) = OpenSale();
            var page = TestPhone.PageOf(top);
            // "0" counts as no amount and gives the required-amount error.
            TestPhone.OnMain(() => sale.Amount = "0");
            TestPhone.Tap(page, "update");
            Assert.True(sale.IsAmountError);
            Assert.Equal(AppResource.Error_Amount_Required, sale.AmountError);
            // The limit message appears as soon as Amount is set, before any tap.
            TestPhone.OnMain(() => sale.Amount = "10000.01");
            Assert.StartsWith("The amount cannot be more than", sale.AmountError);
            // Confirmed anyway, the server refuses it: an alert and no QR code.
            var alerts = Acr.UserDialogs.UserDialogs.Shown.Count;
            // The app lets this tap through despite the error; the refusal and its alert come from
            // the server.
            TestPhone.Tap(page, "update");
            TestPhone.WaitFor(() => Acr.UserDialogs.UserDialogs.Shown.Skip(alerts).Any(d => d.Message == AppResource.Error_Other));
            Assert.False(sale.IsQrCodeAvailable);

            TestPhone.OnMain(() => sale.Amount = "5");
            TestPhone.Tap(page, "update");
            TestPhone.WaitFor(() => TestPhone.OnMain(() => sale.IsQrCodeAvailable));
            TestPhone.Tap(page, "manualSale"); // blocked while the QR code shows
            Assert.IsType<ProcessSaleActivityActivity>(Android.App.Application.TopActivity);
            // Cancel clears the amount and the QR code and brings manual entry back.
            TestPhone.Tap(page, "cancel");
            Assert.Equal("", sale.Amount);
            Assert.False(sale.IsQrCodeAvailable);
            Assert.True(sale.ShowManualEntryNavigation);

            // A transaction the server no longer knows stops the polling with the alert.
            TestPhone.OnMain(() => sale.Amount = "5");
            TestPhone.Tap(page, "update");
            TestPhone.WaitFor(() => TestPhone.OnMain(() => sale.IsQrCodeAvailable));
            var id = int.Parse(sale.QrCode.Split('|')[2]);
            var shown = Acr.UserDialogs.UserDialogs.Shown.Count;
            // Removing the transaction under Gate makes the screen's next lookup of this id fail
            // on the server.
            lock (Server.Gate)
                Server.Transactions.RemoveAll(t => t.Id == id);
            TestPhone.WaitFor(() => Acr.UserDialogs.UserDialogs.Shown.Skip(shown).Any(d => d.Message == AppResource.Error_Other));
            LetTheLastLookupEnd();
        }

        // The sale screen looks its transaction up once more after polling stops (the loop checks
        // its token before each wait); that lookup belongs to this test's app, not the next one's.
        private static void LetTheLastLookupEnd() => System.Threading.Thread.Sleep(System.TimeSpan.FromSeconds(4));

        [Fact]
        public void AManualSaleRefusesBadEntriesAWrongNameAndACustomerWithoutFunds()
        {
            var (top, entry) = OpenManualEntry();
            var page = TestPhone.PageOf(top);
            // With every field empty, "next" stays on the entry screen and sets the three
            // required-field errors.
            TestPhone.Tap(page, "next");
            Assert.IsType<SaleManualEntryActivity>(Android.App.Application.TopActivity);
            Assert.Equal(AppResource.Error_AccountNumber_Required, entry.AccountNumberError);
            Assert.Equal(AppResource.Error_AccountName_Required, entry.AccountNameError);
            Assert.Equal(AppResource.Error_Amount_Required, entry.AmountError);
            // "6400-0000" is too short; leaving the field shows the not-valid error.
            TestPhone.OnMain(() => entry.AccountNumber = "6400-0000");
            TestPhone.Leave(page, "accountNumber");
            Assert.Equal(AppResource.Error_AccountNumber_NotValid, entry.AccountNumberError);

            // The server refuses a name that is not the card's.
            TestPhone.OnMain(() => entry.AccountNumber = "6400000000000042");
            TestPhone.OnMain(() => entry.AccountName = "Someone Else");
            TestPhone.OnMain(() => entry.Amount = "500");
            // Each field is left in turn so its check runs before "next".
            TestPhone.Leave(page, "accountNumber");
            TestPhone.Leave(page, "accountName");
            TestPhone.Leave(page, "amount");
            TestPhone.Tap(page, "next");
            var confirmTop = TestPhone.WaitForTop<SaleConfirmActivity>();
            var confirm = TestPhone.ViewModelOf<SaleConfirmViewModel>(confirmTop);
            // The server's refusal shows the head-office message and hides the accept checkbox.
            TestPhone.WaitFor(() => confirm.ErrorMessage == AppResource.PleaseContactYourNationalHeadOffice);
            Assert.Equal(AppResource.UnableToCompleteTransaction, confirm.PleaseConfirmText);
            Assert.False(confirm.ShowAcceptCheckBox);

            // The customer's account cannot cover the sale: the payment fails and nothing moves.
            TestPhone.Tap(TestPhone.PageOf(confirmTop), "back");
            TestPhone.WaitForTop<SaleManualEntryActivity>();
            // Only the name is corrected; the card number and the 500 amount are kept from before.
            TestPhone.OnMain(() => entry.AccountName = "Tui Garden Supplies");
            TestPhone.Tap(page, "next");
            confirmTop = TestPhone.WaitForTop<SaleConfirmActivity>();
            confirm = TestPhone.ViewModelOf<SaleConfirmViewModel>(confirmTop);
            TestPhone.WaitFor(() => confirm.ShowAcceptCheckBox);
            // The customer's balance is read before paying, so the last assert shows it unchanged.
            var balance = TestPhone.Member("basic@ellalia.test").Balance;
            TestPhone.OnMain(() => confirm.Accepted = true);
            TestPhone.Tap(TestPhone.PageOf(confirmTop), "pay");
            // The payment fails on the server, the screen shows the failed text, and the centre
            // menu stays disabled.
            TestPhone.WaitFor(() => TestPhone.OnMain(() => confirm.PleaseConfirmText == AppResource.PaymentCompleted_Failed));
            Assert.Equal(AppResource.PleaseContactYourNationalHeadOffice, confirm.ErrorMessage);
            Assert.False(confirm.CenterMenuEnabled);
            Assert.Equal(balance, TestPhone.Member("basic@ellalia.test").Balance);
        }
    }
}
