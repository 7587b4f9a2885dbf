/*
 * Runs the payment confirmation screen. It takes a ConfirmPaymentParams, passed in by navigation
 * or built from a scanned QR string, and turns it into a server transaction the customer can
 * accept and pay. Prepare stores the parameters and blanks the fields, LanguageChanged sets the
 * headings and menu buttons, and ViewCreated starts a lookup that picks one of four paths
 * depending on which parameter is set. Each path ends in UpdateDisplay, ValidateMerchant or one of
 * the error layouts, and all of them write the same data-bound properties. Ticking Accepted
 * enables the "pay" button, which runs PayMember, and the shared _transaction field carries the
 * record from lookup to payment and on to the notification screen.
 */
using System;
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Extensions;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.OtherResources;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.Services;
using MvvmCross.ViewModels;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class PaymentConfirmViewModel : BaseViewModel<ConfirmPaymentParams>, IBaseViewModel
    {
        /// <summary>
        /// Refreshes LocalDateTime once per second. It is created in the constructor and stopped by
        /// Close or by a successful payment, which freezes the shown time at completion.
        /// </summary>
        private Timer _updateDateTimeTimer;
        private ConfirmPaymentParams _paymentParams;

        /// <summary>
        /// Starts as an empty PayMember record and is replaced by each server reply. A null reply
        /// makes UpdateDisplay, ValidateMerchant and PayMember return early.
        /// </summary>
        private OnlineTransactionInfo _transaction;

        private string _pleaseConfirmText;
        private string _merchantHeading;
        private string _payeeHeading;
        private string _merchantName;
        private string _fromAccountHeading;
        private string _fromAccountName;
        private string _amountHeading;
        private string _paymentAmount;
        private string _authorizationHeading;
        private string _authorizationCode;
        private string _localDateTimeHeading;
        private string _localDateTime;
        private string _statusMessage;

        private bool _accepted;
        private bool _showAcceptCheckBox;
        private bool _showCompletedTick;

        protected override string VmName => nameof(PaymentConfirmViewModel);

        /// <summary>
        /// Only the server's error text is lowercased before the comparison in UpdateDisplay, so
        /// this value must stay all lowercase to ever match.
        /// </summary>
        public string TransactionErrorQrCodeScanned = "transaction not in created state, and user is not the customer";

        /// <summary>
        /// The clock timer starts here, so it already runs before Prepare supplies any parameters.
        /// </summary>
        public PaymentConfirmViewModel()
        {
            _transaction = new OnlineTransactionInfo { TrxType = OnlineTransactionType.PayMember };
            UpdateDateTime();
        }

        /// <summary>
        /// Only stores the reference; no server work happens until ViewCreated. The fields are
        /// cleared so stale values from an earlier payment are not shown while MerchantHeading
        /// reads as validating.
        /// </summary>
        public override void Prepare(ConfirmPaymentParams parameter)
        {
            _paymentParams = parameter;

            MerchantHeading = AppResource.PayConfirm_Validating.ToUpper();
            MerchantName = "";
            ErrorMessage = "";
            PayeeHeading = "";
            PaymentAmount = "";
            AuthorizationHeading = "";
            AuthorizationCode = "";
            ShowAcceptCheckBox = false;
            ShowCompletedTick = false;
        }

        /// <summary>
        /// The button parameter strings must match the case labels in MainMenuButtonPressed. Both
        /// buttons start disabled: Confirm is enabled only through Accepted, and Email only after a
        /// successful payment.
        /// </summary>
        protected override void LanguageChanged(string vmName)
        {
            HeaderTitle = AppResource.PayConfirm_BannerTitle;
            LeftImageHeader = Images.credit_card;
            PleaseConfirmText = AppResource.PayConfirm_ConfirmDetails.ToUpper();
            StatusMessage = "";
            LocalDateTimeHeading = AppResource.Common_LocalDateTimeHeading.ToUpper();
            LocalDateTime = DateTime.Now.LocalizedDateTime();
            CenterButtonText = AppResource.Common_Email.ToUpper();
            CenterButtonParameter = "sendNotification";
            RightButtonText = AppResource.Common_Confirm.ToUpper();
            RightButtonParameter = "pay";
            RightMenuEnabled = false;
            CenterMenuEnabled = false;
        }

        /// <summary>
        /// Because this is async void, failures inside the lookup are handled by the catch in
        /// UpdateOrCreateTransaction, not by the caller.
        /// </summary>
        public override async void ViewCreated()
        {
            base.ViewCreated();
            await UpdateOrCreateTransactionAsync();
        }

        public void UpdateDateTime()
        {
            _updateDateTimeTimer = new Timer(() => { LocalDateTime = DateTime.Now.LocalizedDateTime(); }, TimeSpan.FromMilliseconds(1000));
            _updateDateTimeTimer.Start();
        }

        private async Task UpdateOrCreateTransactionAsync()
        {
            // Starts the lookup on a thread-pool thread, so the property setters in its branches
            // run off the calling thread.
            await Task.Run(() =>
            {
                UpdateOrCreateTransaction();
            });
        }

        /// <summary>
        /// The order of the branches sets the priority. A nonzero TransactionId wins over
        /// BucqiTransactionId, which wins over ScanCardId, and merchant validation runs only when
        /// none is set. Example: "bcqr" with an unparseable id leaves TransactionId 0 and both ids
        /// empty, so it falls through to ValidateMerchant using the account number from the fifth
        /// part.
        /// </summary>
        private async void UpdateOrCreateTransaction()
        {
            try
            {
                if (_paymentParams.TransactionId != 0)
                {
                    _transaction = await TransactionService.UpdateTransactionStatus(new CurrentOnlineTransactionDto
                    {
                        TransactionId = _paymentParams.TransactionId
                    });

                    UpdateDisplay();
                }
                else if (!string.IsNullOrEmpty(_paymentParams.BucqiTransactionId))
                {
                    // Both external-id branches make the same service call. Only the
                    // ExternalSource string tells the server which kind of id it got.
                    _transaction = await TransactionService.BucqiCreateTransaction(new ExternalTransactionIntent
                    {
                        ExternalId = _paymentParams.BucqiTransactionId,
                        ExternalSource = "Bucqi"
                    });

                    UpdateDisplay();
                }
                else if (!string.IsNullOrEmpty(_paymentParams.ScanCardId))
                {
                    _transaction = await TransactionService.BucqiCreateTransaction(new ExternalTransactionIntent
                    {
                        ExternalId = _paymentParams.ScanCardId,
                        ExternalSource = "BucqiTentCard"
                    });

                    UpdateDisplay();
                }
                else
                {
                    // Awaited, so the catch below also receives a failed or empty validation.
                    await ValidateMerchant();
                }
            }
            catch (Exception e)
            {
                // Any failure from the status update, either external creation, or the awaited
                // validation ends up here with a single localized error.
                HandleException(e, AppResource.Error_PaymentConfirmError);
            }
        }

        /// <summary>
        /// A reply with no merchant name or a zero amount cannot be paid, so the checkbox stays
        /// hidden. Example: Amount 0 with the error text matching TransactionErrorQrCodeScanned
        /// gives the "not created" layout; any other text, or none, gives trade-only.
        /// </summary>
        private void UpdateDisplay()
        {
            if (_transaction == null)
                return;

            if (string.IsNullOrEmpty(_transaction.MerchantAccountName) || _transaction.Amount == decimal.Zero)
            {
                // A transaction without an error message is shown as trade-only.
                if (_transaction.ErrorMessage?.ToLower() == TransactionErrorQrCodeScanned)
                {
                    PleaseConfirmText = AppResource.PayConfirm_TransactionNotCreated.ToUpper();
                    MerchantHeading = AppResource.PayConfirm_TransactionNotCreatedAction;
                    ErrorMessage = "";
                    AmountHeading = "";
                    PaymentAmount = "";
                    AuthorizationHeading = "";
                    AuthorizationCode = "";
                    StatusMessage = "";
                    ShowAcceptCheckBox = false;
                }
                else
                {
                    ShowTradeOnlyPayments();
                }
            }
            else
            {
                // A complete reply shows the details and the checkbox. Confirm still stays
                // disabled until the customer ticks Accepted.
                ErrorMessage = "";
                MerchantHeading = AppResource.PayConfirm_Heading1.ToUpper();
                FromAccountHeading = AppResource.PayConfirm_FromAccountHeading.ToUpper();
                AmountHeading = AppResource.PayConfirm_Heading2.ToUpper();
                MerchantName = _transaction.MerchantAccountName;
                FromAccountName = AccountDetails.AccountName;
                PaymentAmount = ViewHelper.FormatTradeCurrency(_transaction.Amount, true, _transaction.CurrencyTradeSymbol, _transaction.CurrencyCode);
                ShowAcceptCheckBox = true;
            }
        }

        /// <summary>
        /// Makes two server calls in sequence: it validates the merchant, then creates the
        /// transaction. The names returned by the server overwrite the parameters, so the created
        /// transaction and any later address-book entry use the server's account number and name.
        /// </summary>
        private async Task ValidateMerchant()
        {
            var merchant = await TransactionService.ValidateMerchant(new GBTransaction
            {
                MerchantAccount = _paymentParams.AccountNumber,
                AccountName = _paymentParams.AccountName,
            });

            if (string.IsNullOrWhiteSpace(merchant.ErrorMessage))
            {
                _paymentParams.AccountName = merchant.AccountName;
                _paymentParams.AccountNumber = merchant.MerchantAccount;

                ErrorMessage = "";
                MerchantHeading = AppResource.CreatingTransaction.ToUpper();
                AmountHeading = AppResource.PayConfirm_Heading2.ToUpper();
                FromAccountHeading = AppResource.PayConfirm_FromAccountHeading.ToUpper();
                MerchantName = _paymentParams.AccountName;
                FromAccountName = AccountDetails.AccountName;
                // Shows the requested amount straight from the parameters, formatted with empty
                // symbol and code arguments because no transaction exists yet.
                PaymentAmount = ViewHelper.FormatTradeCurrency(Convert.ToDecimal(_paymentParams.Amount), true, "", "");

                // The double amount from the parameters is cast to decimal for the request, and
                // the currency comes from the signed-in account.
                _transaction = await TransactionService.CustomerCreateTransaction(new CustomerTransactionIntent
                {
                    AccountNumber = _paymentParams.AccountNumber,
                    CurrencyCode = AccountDetails.CurrencyCode,
                    Amount = (decimal)_paymentParams.Amount
                });

                if (_transaction == null)
                    return;

                // Set locally so the record carries the PayMember type whatever the reply held.
                _transaction.TrxType = OnlineTransactionType.PayMember;

                if (_transaction.Result == OnlineTransactionResult.Successful)
                {
                    // Once stored, a rerun of UpdateOrCreateTransaction takes the status-update
                    // branch instead of creating another transaction.
                    _paymentParams.TransactionId = _transaction.TransactionId;

                    MerchantHeading = AppResource.PayConfirm_Heading1.ToUpper();
                    ShowAcceptCheckBox = true;
                }
                else
                {
                    ShowInvalidAccount();
                }
            }
            else
            {
                ShowInvalidAccount();
            }
        }

        /// <summary>
        /// Hides the checkbox, so Accepted cannot be ticked and Confirm stays disabled in this
        /// layout.
        /// </summary>
        private void ShowInvalidAccount()
        {
            PleaseConfirmText = AppResource.UnableToCompleteTransaction;
            MerchantHeading = "";
            ErrorMessage = AppResource.PleaseContactYourNationalHeadOffice;
            AmountHeading = "";
            PaymentAmount = "";
            AuthorizationHeading = "";
            AuthorizationCode = "";
            StatusMessage = "";
            ShowAcceptCheckBox = false;
        }

        /// <summary>
        /// Unlike the other error layouts, this one also replaces the banner title. The guidance
        /// text goes into ErrorMessage in lowercase.
        /// </summary>
        private void ShowTradeOnlyPayments()
        {
            HeaderTitle = AppResource.PayConfirm_BannerTradeOnly;
            MerchantHeading = "";
            PleaseConfirmText = AppResource.PayConfirm_TradeOnlyMessage.ToUpper();
            FromAccountHeading = "";
            ErrorMessage = AppResource.PayConfirm_AskMerchantForTradeTransaction.ToLower();
            AmountHeading = "";
            PaymentAmount = "";
            FromAccountName = "";
            ShowAcceptCheckBox = false;
        }

        /// <summary>
        /// The checkbox is hidden and unticked, which disables Confirm, before the server call so
        /// the same transaction cannot be paid twice while the request is in flight. The reply
        /// replaces _transaction, and the customer fields are then filled locally so the
        /// notification screen has the full record.
        /// </summary>
        private async Task PayMember()
        {
            PleaseConfirmText = AppResource.Common_Processing.ToUpper();

            ShowAcceptCheckBox = false;
            Accepted = false;
            _transaction = await TransactionService.PayOnlineTransaction(new CurrentOnlineTransactionDto { TransactionId = _transaction.TransactionId });

            if (_transaction == null)
                return;

            // The payment reply is completed with the merchant number from the parameters and the
            // customer's card and account details. AmountDouble mirrors the decimal Amount for
            // whatever reads it as a double.
            _transaction.TrxType = OnlineTransactionType.PayMember;
            _transaction.MerchantAccountNumber = _paymentParams.AccountNumber;
            _transaction.CustomerName = AccountDetails.CardName;
            _transaction.CustomerAccountName = AccountDetails.AccountName;
            _transaction.CustomerAccountNumber = AccountDetails.AccountNumber;
            _transaction.CustomerCardNumber = AccountDetails.CardNumber;
            _transaction.AmountDouble = (double)_transaction.Amount;

            ShowAcceptCheckBox = false;

            // Success is judged by whether an authorization number came back, not by a result
            // code.
            if (_transaction.AuthNumber.HasValue)
            {
                ErrorMessage = "";
                HeaderTitle = AppResource.PayCompleted_BannerTitle;
                CenterMenuEnabled = true;
                RightMenuEnabled = false;
                PleaseConfirmText = AppResource.Common_Congratulations.ToUpper();
                MerchantHeading = AppResource.PayCompleted_PayedHeading.ToUpper();
                MerchantName = _transaction.MerchantAccountName;
                FromAccountHeading = AppResource.PayConfirm_FromAccountHeading.ToUpper();
                FromAccountName = AccountDetails.AccountName;
                AmountHeading = AppResource.PayConfirm_Heading2.ToUpper();
                PaymentAmount = ViewHelper.FormatTradeCurrency(_transaction.Amount, true, _transaction.CurrencyTradeSymbol, _transaction.CurrencyCode);
                AuthorizationHeading = AppResource.AuthorizationNumber.ToUpper();
                AuthorizationCode = !_transaction.AuthNumber.HasValue ? "" : _transaction.AuthNumber.ToString();

                // The address-book save runs only after a successful payment. Its outcome changes
                // only StatusMessage, so the payment stands either way.
                if (_paymentParams.SaveToAddressBook)
                {
                    StatusMessage = AppResource.PayConfirm_AddingToAddressBook.ToUpper();

                    var addedAddressBookEntry = await AddressBookService.SaveToAddressBook(new AddressBook
                    {
                        AccountOrCardNumber = _paymentParams.AccountNumber,
                        MemberName = _paymentParams.AccountName
                    });

                    // A null result or an Id of 0 means the entry was not stored.
                    if (addedAddressBookEntry != null && addedAddressBookEntry.Id != default(int))
                    {
                        StatusMessage = AppResource.PayConfirm_AddressBookUpdated.ToUpper();
                    }
                    else
                    {
                        StatusMessage = AppResource.PayConfirm_AddressBookNotUpdated.ToUpper();
                    }
                }

                // The success layout shows the tick, stops the clock, and then publishes
                // ClearManualEntryMessage with this view model as the sender.
                ShowCompletedTick = true;

                _updateDateTimeTimer.Stop();

                Messenger.Publish(new ClearManualEntryMessage(this));
            }
            else
            {
                // On failure the Email button stays disabled, so no notification can be sent for
                // an unauthorized payment.
                PleaseConfirmText = AppResource.PaymentCompleted_Failed;
                MerchantHeading = "";
                MerchantName = "";
                FromAccountHeading = "";
                AmountHeading = "";
                FromAccountName = "";
                PaymentAmount = "";
                ErrorMessage = AppResource.PleaseContactYourNationalHeadOffice;
                ShowCompletedTick = false;
            }
        }

        /// <summary>
        /// Handles the two codes set in LanguageChanged and passes any other code to the base
        /// class. "sendNotification" forwards the current _transaction, which after a successful
        /// payment includes the customer fields filled in by PayMember.
        /// </summary>
        public override async void MainMenuButtonPressed(string code)
        {
            switch (code)
            {
                case "sendNotification":
                    NavigationService.Navigate<TransactionNotificationViewModel, OnlineTransactionInfo>(_transaction);
                    return;
                case "pay":
                    try
                    {
                        // Awaited, so this catch also sees a failure after the server call.
                        await PayMember();
                    }
                    catch(Exception e)
                    {
                        // Catches failures from the payment call and the address-book save,
                        // because both are awaited inside PayMember.
                        HandleException(e, AppResource.Error_PaymentConfirmError);
                    }
                    return;
            }

            base.MainMenuButtonPressed(code);
        }

        /// <summary>
        /// Stops the clock before closing, and always closes this view model, whatever instance is
        /// passed in.
        /// </summary>
        public override void Close(MvxViewModel mvxViewModel)
        {
            _updateDateTimeTimer.Stop();
            base.Close(this);
        }

        #region Data Bound Properties
        public string PleaseConfirmText
        {
            get => _pleaseConfirmText;
            set => SetProperty(ref _pleaseConfirmText, value);
        }

        public string MerchantHeading
        {
            get => _merchantHeading;
            set => SetProperty(ref _merchantHeading, value);
        }

        public string PayeeHeading
        {
            get => _payeeHeading;
            set => SetProperty(ref _payeeHeading, value);
        }

        public string MerchantName
        { 
            get => _merchantName;
            set => SetProperty(ref _merchantName, value);
        }

        public string FromAccountHeading
        {
            get => _fromAccountHeading;
            set => SetProperty(ref _fromAccountHeading, value);
        }

        public string FromAccountName
        {
            get => _fromAccountName;
            set => SetProperty(ref _fromAccountName, value);
        }

        public string AmountHeading
        {
            get => _amountHeading;
            set => SetProperty(ref _amountHeading, value);
        }

        public string PaymentAmount
        { 
            get => _paymentAmount;
            set => SetProperty(ref _paymentAmount, value);
        }

        public string AuthorizationHeading
        {
            get => _authorizationHeading;
            set => SetProperty(ref _authorizationHeading, value);
        }

        public string AuthorizationCode
        {
            get => _authorizationCode;
            set => SetProperty(ref _authorizationCode, value);
        }

        public string LocalDateTimeHeading
        {
            get => _localDateTimeHeading;
            set => SetProperty(ref _localDateTimeHeading, value);
        }

        public string LocalDateTime
        {
            get => _localDateTime;
            set => SetProperty(ref _localDateTime, value);
        }

        public string StatusMessage
        {
            get => _statusMessage;
            set => SetProperty(ref _statusMessage, value);
        }

        /// <summary>
        /// Setting this also sets RightMenuEnabled to the same value, even when the value is
        /// unchanged. Ticking the checkbox is what enables Confirm, and unticking it disables
        /// Confirm again.
        /// </summary>
        public bool Accepted
        { 
            get => _accepted;
            set
            {
                RightMenuEnabled = value;
                SetProperty(ref _accepted, value);
            }
        }

        public bool ShowAcceptCheckBox
        { 
            get => _showAcceptCheckBox;
            set => SetProperty(ref _showAcceptCheckBox, value);
        }

        public bool ShowCompletedTick
        {
            get => _showCompletedTick;
            set => SetProperty(ref _showCompletedTick, value);
        }

        #endregion
    }

    /// <summary>
    /// Holds either manually entered payment details or fields pulled from a scanned QR string.
    /// Which of TransactionId, BucqiTransactionId and ScanCardId is set decides the lookup path.
    /// </summary>
    public class ConfirmPaymentParams
    {
        public string AccountName { get; set; }
        public string AccountNumber { get; set; }
        public double Amount{ get; set; }
        public int TransactionId { get; set; }
        public string BucqiTransactionId { get; set; }
        public string ScanCardId { get; set; }
        public bool SaveToAddressBook { get; set; }

        public ConfirmPaymentParams()
        {
            
        }

        /// <summary>
        /// Splits the QR string on '|' and picks the format from the first segment, ignoring case.
        /// Example: "bcqr|a|42|b|c|1234" gives TransactionId 42 and AccountNumber "1234". An
        /// unknown first segment leaves every property at its default.
        /// </summary>
        public ConfirmPaymentParams(string qrCode)
        {
            var qrParts = qrCode.Split('|');

            switch (qrParts[0].ToLower())
            {
                case "bcqr":
                    try
                    {
                        var transactionId = 0;
                        // A failed parse leaves 0, which counts as "no transaction id" when the
                        // lookup path is chosen.
                        int.TryParse(qrParts[2], out transactionId);
                        TransactionId = transactionId;
                        // With fewer than six segments, reading this index throws and the
                        // exception is ignored, so a TransactionId that was already set is kept.
                        AccountNumber = qrParts[5];
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                    break;

                case "qrp":
                    // As in the "bcqr" case, a code with too few parts keeps what it has.
                    try
                    {
                        BucqiTransactionId = qrParts[2];
                        AccountName = qrParts[6];
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                    break;

                // These two cases need the whole first segment to match exactly, and the second
                // segment to equal "bqt". There is no catch here, so a string with fewer segments
                // than are read throws out of the constructor.
                case "http://test.bucqi.com/we?":
                case "http://bucqi.com/we?":
                    if (qrParts[1] == "bqt")
                        ScanCardId = qrParts[2];
                    break;
            }
        }
    }
}
