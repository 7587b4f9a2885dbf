/*
 * Tests of paying from the phone, run against the test server's in-memory state. Two routes reach
 * the confirmation screen: OpenScanner then Scan feeds a QR code to the camera view, and
 * OpenManualEntry then Type then "next" fills the payee form, with PayManually going on to accept
 * and pay. Add and the direct edits to the address book and externals seed the server under the
 * same Gate lock before the phone asks for them. The tests check how each kind of code and form
 * input reaches the confirmation, the address book, fund movements, e-mailed notifications, the
 * feature and camera checks, and the refusals the server returns.
 */
using System.Linq;
using Acr.UserDialogs;
using Android.App;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.ViewModels;
using Ellalia.Mobile.Droid.Activities;
using EllaliaApi;
using Label = Xamarin.Forms.Label;
using Xunit;
using ZXing.Net.Mobile.Forms;

namespace Ellalia.Tests
{
    public class JobsPayTests
    {
        /// <summary>
        /// Shorthand for the API state held by the test server that the phone talks to.
        /// </summary>
        private static EllaliaApi.State Server => TestPhone.Server.State;

        // A transaction on the server, as the merchant's phone opened it.
        private static Transaction Add(Transaction transaction)
        {
            // The id increment and the add happen under the Gate lock, as the tests' other writes
            // to this state do.
            lock (Server.Gate)
            {
                // Each transaction takes the next id, so with LastId at 41 the new one gets 42.
                transaction.Id = ++Server.LastId;
                Server.Transactions.Add(transaction);
            }
            // The transaction that was added is returned, so the test reads its Id and sees later
            // changes to it, such as the Customer checked after scanning.
            return transaction;
        }

        // Dashboard "pay": the scanner screen.
        private static ZXingScannerView OpenScanner(Activity dashboard)
        {
            TestPhone.Tap(TestPhone.PageOf(dashboard), "pay");
            return ScannerRunning();
        }

        // The scanner screen on top, its camera running once the page has appeared.
        private static ZXingScannerView ScannerRunning()
        {
            // The predicate accepts any view, so this takes the first scanner view on the pay
            // screen.
            var scanner = TestPhone.Find<ZXingScannerView>(TestPhone.PageOf(TestPhone.WaitForTop<PayMemberActivity>()), v => true);
            TestPhone.WaitFor(() => scanner.IsScanning);
            return scanner;
        }

        // Holds a QR code in front of the camera; the confirmation screen opens.
        private static PaymentConfirmViewModel Scan(ZXingScannerView scanner, string code)
        {
            // This builds a QR_CODE result from the raw text and raises it on the main thread, as
            // a camera reading would.
            Assert.True(TestPhone.OnMain(() => scanner.RaiseScanResult(new ZXing.Result(code, ZXing.BarcodeFormat.QR_CODE))));
            return TestPhone.ViewModelOf<PaymentConfirmViewModel>(TestPhone.WaitForTop<PaymentConfirmActivity>());
        }

        // The top screen's back button, to the scanner with its camera running again.
        private static void BackToScanner()
        {
            // This taps "back" on whatever page is currently on top.
            TestPhone.Tap(TestPhone.PageOf(Application.TopActivity), "back");
            ScannerRunning();
        }

        // Back from the pay screens to the dashboard.
        private static void BackToDashboard()
        {
            // BackOut goes back through the pay screens; the assertion then requires the dashboard
            // to be on top.
            TestPhone.BackOut();
            Assert.IsType<DashboardActivity>(Application.TopActivity);
        }

        // Dashboard "pay", then "manualSale": the form to type a payee into.
        private static (Activity Top, PayManualEntryViewModel Entry) OpenManualEntry(Activity dashboard)
        {
            OpenScanner(dashboard);
            // "manualSale" is tapped on the scanner screen that OpenScanner leaves on top.
            TestPhone.Tap(TestPhone.PageOf(Application.TopActivity), "manualSale");
            var top = TestPhone.WaitForTop<PayManualEntryActivity>();
            return (top, TestPhone.ViewModelOf<PayManualEntryViewModel>(top));
        }

        private static void Type(PayManualEntryViewModel entry, string number, string name, string amount)
        {
            // Each field is set in its own main-thread call, in the order number, name, amount.
            TestPhone.OnMain(() => entry.AccountNumber = number);
            TestPhone.OnMain(() => entry.AccountName = name);
            TestPhone.OnMain(() => entry.Amount = amount);
        }

        // Types the payee, "next", accepts and pays: the confirmation screen once paid or refused.
        private static (Activity Top, PaymentConfirmViewModel Confirm) PayManually(Activity dashboard, string number, string name, string amount, bool save = false)
        {
            var (top, entry) = OpenManualEntry(dashboard);
            Type(entry, number, name, amount);
            // The address-book choice is set before "next", so the confirmation gets it with the
            // payee.
            TestPhone.OnMain(() => entry.AddToAddressBook = save);
            TestPhone.Tap(TestPhone.PageOf(top), "next");
            top = TestPhone.WaitForTop<PaymentConfirmActivity>();
            var confirm = TestPhone.ViewModelOf<PaymentConfirmViewModel>(top);
            // Accepting is possible only after the checkbox is shown.
            TestPhone.WaitFor(() => confirm.ShowAcceptCheckBox);
            TestPhone.OnMain(() => confirm.Accepted = true);
            // The tap turns Confirm off at once, so the payment can't be sent twice while it is on its way.
            var pay = TestPhone.ButtonOf(TestPhone.PageOf(top), "pay");
            Assert.False(TestPhone.OnMain(() => { ((Xamarin.Forms.IButtonController)pay).SendClicked(); return pay.IsEnabled; }));
            // Either a completed payment or an error ends the wait, so callers check which one
            // happened.
            TestPhone.WaitFor(() => confirm.ShowCompletedTick || confirm.ErrorMessage != "");
            return (top, confirm);
        }

        [Fact]
        public void EachAcceptedQrCodeOpensItsPaymentToConfirm()
        {
            var dashboard = TestPhone.SignIn("za@ellalia.test", "Cape123!");
            // The sale belongs to another member and has no customer yet; scanning its code
            // attaches one.
            var sale = Add(new Transaction { Type = TxType.ProcessSale, Merchant = TestPhone.Member("au@ellalia.test"), Amount = 30, CurrencyCode = "AUD" });

            var scanner = OpenScanner(dashboard);
            // The code's fields are built in order: the sale's id, currency AUD, amount 30, the
            // merchant's account number and a capitalised name.
            var confirm = Scan(scanner, $"BCQR|bc1.0|{sale.Id}|AUD|30|100002610001|HARBOUR CAFE PTY LTD");
            TestPhone.WaitFor(() => confirm.ShowAcceptCheckBox);
            // The name shown is in title case, and the same name is expected for all three codes
            // below although their name parts differ or are missing.
            Assert.Equal("Harbour Cafe Pty Ltd", confirm.MerchantName);
            // Scanning attached the signed-in member to the sale as its customer.
            Assert.Equal(TestPhone.Member("za@ellalia.test"), sale.Customer);

            // Back on the scanner, from the payment or from manual entry, it reads the next code.
            BackToScanner();
            confirm = Scan(scanner, "qrp|1|BQ1001|x|x|x|Harbour Cafe");
            TestPhone.WaitFor(() => confirm.ShowAcceptCheckBox);
            Assert.Equal("Harbour Cafe Pty Ltd", confirm.MerchantName);
            // A shorter code keeps the parts it has.
            BackToScanner();
            confirm = Scan(scanner, "qrp|1|BQ1001");
            TestPhone.WaitFor(() => confirm.ShowAcceptCheckBox);
            Assert.Equal("Harbour Cafe Pty Ltd", confirm.MerchantName);
            // The detour through manual entry and back shows that the scanner restarts from that
            // screen as well.
            BackToScanner();
            TestPhone.Tap(TestPhone.PageOf(Application.TopActivity), "manualSale");
            TestPhone.WaitForTop<PayManualEntryActivity>();
            BackToScanner();

            // For this URL-shaped code the payee is Kiwi Traders Ltd, and the paying account shown
            // is the signed-in member's.
            confirm = Scan(scanner, "http://test.bucqi.com/we?|bqt|TABLE7");
            TestPhone.WaitFor(() => confirm.ShowAcceptCheckBox);
            Assert.Equal("Kiwi Traders Ltd", confirm.MerchantName);
            Assert.Equal("Cape Crafts CC", confirm.FromAccountName);
        }

        [Fact]
        public void ATypedPayeeIsClearedOnCancelAndTakenToTheConfirmationOnNext()
        {
            var (top, entry) = OpenManualEntry(TestPhone.SignIn());
            // Any content will do here, since "cancel" is expected to clear all three fields.
            Type(entry, "100002610001", "x", "5");
            TestPhone.Tap(TestPhone.PageOf(top), "cancel");
            Assert.Equal(("", "", ""), (entry.AccountNumber, entry.AccountName, entry.Amount));

            // The account number is typed with spaces and the name in lower case; the confirmation
            // still shows the payee under its proper name.
            Type(entry, "1000 0261 0001", "harbour cafe pty ltd", "T$1,234.567");
            // The currency prefix is dropped and the amount keeps two decimals by cutting, not
            // rounding: ".567" becomes ".56", where rounding would give ".57".
            Assert.Equal("1,234.56", entry.Amount);
            TestPhone.Tap(TestPhone.PageOf(top), "next");
            var confirm = TestPhone.ViewModelOf<PaymentConfirmViewModel>(TestPhone.WaitForTop<PaymentConfirmActivity>());
            TestPhone.WaitFor(() => confirm.ShowAcceptCheckBox);
            Assert.Equal("Harbour Cafe Pty Ltd", confirm.MerchantName);
            // Kiwi Traders Ltd is the account of the member signed in with the default login.
            Assert.Equal("Kiwi Traders Ltd", confirm.FromAccountName);
        }

        [Fact]
        public void AMerchantPickedFromTheAddressBookFillsTheForm()
        {
            lock (Server.Gate)
            {
                // The three entries belong to the default member's account: two of type 1 and one
                // of type 2 holding a card number.
                Server.AddressBook.Add(new AddressBookEntry { Id = ++Server.LastId, Owner = "100001640001", AddressBookTypeId = 1, AccountOrCardNumber = "100003270001", MemberName = "Cape Crafts CC" });
                Server.AddressBook.Add(new AddressBookEntry { Id = ++Server.LastId, Owner = "100001640001", AddressBookTypeId = 1, AccountOrCardNumber = "100002610001", MemberName = "Bay Cafe" });
                Server.AddressBook.Add(new AddressBookEntry { Id = ++Server.LastId, Owner = "100001640001", AddressBookTypeId = 2, AccountOrCardNumber = "2700000000000031", MemberName = "A Customer" });
            }
            var (top, entry) = OpenManualEntry(TestPhone.SignIn());

            TestPhone.Tap(TestPhone.PageOf(top), "addressBook");
            var book = TestPhone.ViewModelOf<UserAddressBookViewModel>(TestPhone.WaitForTop<UserAddressBookActivity>());
            TestPhone.WaitFor(() => book.AddressBookList != null);
            var names = book.AddressBookList.Select(a => a.MemberName).ToList();
            // Intersect keeps the order of the listed names, and the type-2 entry "A Customer"
            // must be absent from the list.
            Assert.Equal(new[] { "Bay Cafe", "Cape Crafts CC" }, names.Intersect(new[] { "Bay Cafe", "Cape Crafts CC", "A Customer" }));
            Assert.Equal(names.OrderBy(n => n), names);
            Assert.False(book.ShowEmptyView);
            // Selecting an entry returns to the manual entry form, with the merchant filled in.
            TestPhone.OnMain(() => book.SelectedAddressBook = book.AddressBookList.First(a => a.MemberName == "Bay Cafe"));

            TestPhone.WaitForTop<PayManualEntryActivity>();
            Assert.Equal(("100002610001", "Bay Cafe"), (entry.AccountNumber, entry.AccountName));
            // Neither field is flagged, so a payee taken from the book passes validation.
            Assert.False(entry.IsAccountNumberError || entry.IsAccountNameError);
            Assert.False(entry.CheckBoxEnabled);
        }

        [Fact]
        public void AConfirmedPaymentMovesTheFundsAndSavesThePayee()
        {
            var dashboard = TestPhone.SignIn();
            var (customer, merchant) = (TestPhone.Member("nz@ellalia.test"), TestPhone.Member("za@ellalia.test"));
            // The balances are captured before paying, to compare after.
            var (customerBalance, merchantBalance) = (customer.Balance, merchant.Balance);

            // save: true ticks the address-book box, which the status message and the stored entry
            // check below.
            var (_, confirm) = PayManually(dashboard, "100003270001", "Cape Crafts CC", "15", save: true);

            // The payment is the server's latest transaction with this member as customer.
            var payment = Server.Transactions.Last(t => t.Customer == customer);
            Assert.True(confirm.ShowCompletedTick);
            Assert.Equal(payment.AuthNumber.ToString(), confirm.AuthorizationCode);
            Assert.Equal(AppResource.Common_Congratulations.ToUpper(), confirm.PleaseConfirmText);
            Assert.Equal(AppResource.PayConfirm_AddressBookUpdated.ToUpper(), confirm.StatusMessage);
            Assert.True(confirm.CenterMenuEnabled);
            // Exactly 15 moves between the two members: balances of 100 and 50 would become 85 and
            // 65.
            Assert.Equal((customerBalance - 15, merchantBalance + 15), (customer.Balance, merchant.Balance));
            Assert.Contains(Server.AddressBook, a => a.Owner == customer.AccountNumber && a.AccountOrCardNumber == merchant.AccountNumber && a.AddressBookTypeId == 1);
            // The entry form is still lower in the stack, and after a completed payment its
            // account number is cleared.
            TestPhone.WaitFor(() => TestPhone.ViewModelOf<PayManualEntryViewModel>(Application.ActivityStack.OfType<PayManualEntryActivity>().Last()).AccountNumber == "");
        }

        [Fact]
        public void ANotificationOfThePaymentIsEmailedAndDoneGoesBackToTheDashboard()
        {
            var (top, confirm) = PayManually(TestPhone.SignIn(), "100003270001", "Cape Crafts CC", "2");
            TestPhone.Tap(TestPhone.PageOf(top), "sendNotification");
            top = TestPhone.WaitForTop<TransactionNotificationActivity>();
            var notification = TestPhone.ViewModelOf<TransactionNotificationViewModel>(top);

            TestPhone.OnMain(() => notification.EmailToSend = "accounts@cape.test");
            // Entering an address is what enables the send button.
            Assert.True(notification.RightMenuEnabled);
            TestPhone.Tap(TestPhone.PageOf(top), "send");
            TestPhone.WaitFor(() => UserDialogs.Shown.LastOrDefault()?.Message == AppResource.TransacationNotification_EmailSent);
            // The server's latest record of kind PayNotification is the request the phone sent;
            // its body carries the address and the payment's authorisation code.
            var sent = Server.Records.Last(r => r.Kind == "PayNotification");
            Assert.Equal(("accounts@cape.test", confirm.AuthorizationCode), (sent.Body["Email1"].ToString(), sent.Body["AuthNo"].ToString()));

            TestPhone.Tap(TestPhone.PageOf(top), "done");
            TestPhone.WaitForTop<DashboardActivity>();
            // Exactly one dashboard and no confirmation screen remain, so "done" goes back through
            // the stack rather than opening another dashboard.
            Assert.Single(Application.ActivityStack.OfType<DashboardActivity>());
            Assert.Empty(Application.ActivityStack.OfType<PaymentConfirmActivity>());
        }

        [Fact]
        public void PayNeedsTheFeatureAndWithoutTheCameraOffersManualEntry()
        {
            // The basic member does not have the pay feature, so "pay" opens the not-available
            // screen instead of the scanner.
            TestPhone.Tap(TestPhone.PageOf(TestPhone.SignIn("basic@ellalia.test", "Tui123!")), "pay");
            var unavailable = TestPhone.ViewModelOf<FeatureNotAvailableViewModel>(TestPhone.WaitForTop<FeatureNotAvailableActivity>());
            Assert.Equal(AppResource.FeatureNotAvailable_PayMemberFeature.ToUpper(), unavailable.FeatureName);

            var dashboard = TestPhone.SignIn();
            // The denied-permissions set is locked for each change, and the finally block gives
            // the camera back for the other tests.
            lock (Application.DeniedPermissions)
                Application.DeniedPermissions.Add(Android.Manifest.Permission.Camera);
            try
            {
                TestPhone.Tap(TestPhone.PageOf(dashboard), "pay");
                // With the camera refused, "pay" goes straight to manual entry.
                TestPhone.WaitForTop<PayManualEntryActivity>();
            }
            finally
            {
                lock (Application.DeniedPermissions)
                    Application.DeniedPermissions.Remove(Android.Manifest.Permission.Camera);
            }
            // The dialogs and toasts shown are recorded, so the camera prompt and the no-camera
            // toast are checked after the fact.
            Assert.Contains(UserDialogs.Shown, d => d.Title == AppResource.Camera_AccessHeading && d.Message == AppResource.Camera_AccessMessage);
            Assert.Contains(AiForms.Dialogs.Toast.Shown, t => (t.Content as Label)?.Text == AppResource.Error_NoCamera);
        }

        [Fact]
        public void TheEntryFormShowsItsErrorsAndStays()
        {
            var (top, entry) = OpenManualEntry(TestPhone.SignIn());
            // "next" on an empty form sets all three required-field errors.
            TestPhone.Tap(TestPhone.PageOf(top), "next");
            Assert.Equal((AppResource.Error_AccountNumber_Required, AppResource.Error_AccountName_Required, AppResource.Error_Amount_Required),
                (entry.AccountNumberError, entry.AccountNameError, entry.AmountError));

            TestPhone.OnMain(() => entry.AccountNumber = "1000-26");
            // Leaving the field is what checks the partial number.
            TestPhone.Leave(TestPhone.PageOf(top), "accountNumber");
            Assert.True(entry.IsAccountNumberError);
            Assert.Equal(AppResource.Error_AccountNumber_NotValid, entry.AccountNumberError);
            // The form stays on top while it has errors.
            Assert.Same(top, Application.TopActivity);
        }

        [Fact]
        public void TheConfirmationShowsTheServersRefusals()
        {
            var dashboard = TestPhone.SignIn("za@ellalia.test", "Cape123!");
            var (top, entry) = OpenManualEntry(dashboard);
            // The account number is a real member's but the name does not match it, which brings
            // the contact-head-office refusal.
            Type(entry, "100002610001", "Someone Else", "5");
            TestPhone.Tap(TestPhone.PageOf(top), "next");
            var confirm = TestPhone.ViewModelOf<PaymentConfirmViewModel>(TestPhone.WaitForTop<PaymentConfirmActivity>());
            TestPhone.WaitFor(() => confirm.ErrorMessage == AppResource.PleaseContactYourNationalHeadOffice);
            Assert.Equal(AppResource.UnableToCompleteTransaction, confirm.PleaseConfirmText);
            // After a refusal there is no acceptance checkbox.
            Assert.False(confirm.ShowAcceptCheckBox);
            BackToDashboard();

            // A code already paid by another member, more than the funds.
            var paid = Add(new Transaction { Type = TxType.ProcessSale, Status = TxStatus.Completed, Merchant = TestPhone.Member("au@ellalia.test"), Customer = TestPhone.Member("nz@ellalia.test"), Amount = 1 });
            // The signed-in member scans a code whose sale is already completed for another
            // customer.
            confirm = Scan(OpenScanner(dashboard), $"BCQR|bc1.0|{paid.Id}|NZD|1|{paid.Merchant.AccountNumber}|X");
            TestPhone.WaitFor(() => confirm.PleaseConfirmText == AppResource.PayConfirm_TransactionNotCreated.ToUpper());
            BackToDashboard();
            // A code for no amount can only be paid in trade.
            lock (Server.Gate)
                Server.Seed.Externals.Add(new External { ExternalId = "BQ0", Merchant = "100002610001", Amount = 0 });
            confirm = Scan(OpenScanner(dashboard), "qrp|1|BQ0|x|x|x|Harbour Cafe");
            TestPhone.WaitFor(() => confirm.PleaseConfirmText == AppResource.PayConfirm_TradeOnlyMessage.ToUpper());
            Assert.Equal(AppResource.PayConfirm_BannerTradeOnly, confirm.HeaderTitle);
            BackToDashboard();
            // An amount of 900 gives a failed payment on the confirmation screen.
            confirm = PayManually(dashboard, "100001640001", "Kiwi Traders Ltd", "900").Confirm;
            // Unlike the other confirmation texts here, the failed text is compared without
            // upper-casing.
            Assert.Equal(AppResource.PaymentCompleted_Failed, confirm.PleaseConfirmText);
            Assert.False(confirm.ShowCompletedTick);
        }
    }
}
