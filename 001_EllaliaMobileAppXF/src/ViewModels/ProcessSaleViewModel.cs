/*
 * Runs the merchant's QR-code sale screen. UpdateValue turns a positive entered amount into a
 * server-side merchant transaction, builds a pipe-separated QR payload from it and starts
 * CheckTransactionStatus. That method polls the transaction every few seconds on a background task
 * and moves the view through the waiting, processing and paid states. The polling task and the
 * UI-side methods share the token source, the clock timer and _transactionInfo. Polling is
 * cancelled by editing Amount, by Close, by a failed lookup, by completion, or by leaving through
 * the "manualSale" button. Start fills the labels and the sale limit, then starts the one-second
 * clock that completion and Close stop.
 */
using System.Linq.Expressions;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Extensions;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.OtherResources;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.Services;
using MvvmCross.ViewModels;

using System;
using System.Threading;
using System.Threading.Tasks;
using Timer = Ellalia.Mobile.AppXF.Models.Timer;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class ProcessSaleViewModel : BaseViewModel, IBaseViewModel
    {
        /// <summary>
        /// Seconds to wait before each status lookup, including the first one, so the first lookup
        /// happens only after one full interval.
        /// </summary>
        private const double PollingDuration = 3; //seconds
        private string _amount = string.Empty;
        /// <summary>
        /// The polling loop checks this token every round; the Amount setter, CancelToken and Close
        /// also read it to decide whether to cancel.
        /// </summary>
        private CancellationToken _checkTransactionStatusToken;
        /// <summary>
        /// Replaced only when it is null or its token has already been cancelled, so a single
        /// source serves one run of polling.
        /// </summary>
        private CancellationTokenSource _checkTransactionStatusTokenSource;
        /// <summary>
        /// Created in UpdateDateTime; completion and Close stop it, which freezes LocalDateTime.
        /// </summary>
        private Timer _updateDateTimeTimer;
        /// <summary>
        /// The latest transaction: set by UpdateValue, overwritten by every poll, and read by the
        /// view updates and by the navigation in MainMenuButtonPressed.
        /// </summary>
        private OnlineTransactionInfo _transactionInfo;

        private string _accountNameTitle;
        private string _accountName;
        private string _amountTitle;
        private string _customerTitle;
        private string _amountPlaceholder;
        private string _amountError;
        private string _enterText;
        private string _amountText;
        private string _customerName;
        private string _statusText;
        private string _localDateTimeHeading;
        private string _localDateTime;
        private string _tempQrCode;
        private string _qrCode;
        private bool _showTick;
        private bool _isAmountError;
        private bool _isAmountConfirmed;
        private bool _isNotYetProcessing;
        private bool _isPaymentCompleted;
        private bool _showEnterTextInstruction;
        private bool _showManualEntryNavigation;
        private bool _isQrCodeAvailable;

        protected override string VmName => "ProcessSaleViewModel";

        /// <summary>
        /// The tick starts hidden and manual-entry navigation starts visible; LanguageChanged and
        /// Start fill the text later.
        /// </summary>
        public ProcessSaleViewModel()
        {
            ShowTick = false;
            ShowManualEntryNavigation = true;

            LeftImageHeader = Images.shop;
            RightMenuEnabled = true;
        }

        /// <summary>
        /// "manualSale" is the code that MainMenuButtonPressed switches on when the right button is
        /// pressed.
        /// </summary>
        protected override void LanguageChanged(string vmName)
        {
            HeaderTitle = AppResource.ProcessSale;
            RightButtonText = AppResource.PayScan_Sell_ManualEntry.ToUpper();
            RightButtonParameter = "manualSale";
        }

        /// <summary>
        /// Runs the base validator on the stored amount text and copies its summary and validity
        /// into the bound error properties.
        /// </summary>
        private void ValidateAmount()
        {
            var validationResult = ValidateAmount(_amount);
            AmountError = validationResult.Summary;
            IsAmountError = !validationResult.IsValid;
        }

        public override void Start()
        {
            base.Start();
            SetInitialData();
            UpdateDateTime();
        }

        /// <summary>
        /// Each tick writes the localized current time into LocalDateTime; the timer reference is
        /// kept so that completion and Close can stop it.
        /// </summary>
        public void UpdateDateTime()
        {
            _updateDateTimeTimer = new Timer(() =>
            {
                LocalDateTime = DateTimeHelper.LocalizedDateTime(DateTime.Now);
            }, TimeSpan.FromMilliseconds(1000));
            _updateDateTimeTimer.Start();
        }

        /// <summary>
        /// Puts the screen into the amount-entry state. A null SaleLimit becomes 0 in
        /// ViewHelper.MaximumValidAmount.
        /// </summary>
        private void SetInitialData()
        {
            IsNotYetProcessing = true;
            ShowEnterTextInstruction = true;
            IsPaymentCompleted = false;
            RightButtonText = AppResource.PayScan_Sell_ManualEntry.ToUpper();

            CustomerName = "";
            AccountNameTitle = AppResource.AccountName.ToUpper();
            AccountName = AccountDetails.AccountName.ToUpper();
            AmountTitle = AppResource.Amount.ToUpper();
            AmountPlaceholder = "";
            ViewHelper.MaximumValidAmount = AccountDetails.SaleLimit ?? 0;

            EnterText = AppResource.Sell_QRCodeEnterAmount;
            StatusText = AppResource.Sell_Status_EnterAmount;
            LocalDateTimeHeading = AppResource.Common_LocalDateTimeHeading;
            LocalDateTime = DateTimeHelper.LocalizedDateTime(DateTime.Now);
        }

        /// <summary>
        /// Parses Amount in the resource culture and treats text that cannot be parsed as 0. A
        /// positive amount creates the transaction, shows its QR code and starts polling. Any other
        /// amount, for example "0" or "abc", only re-runs validation so that the error text shows.
        /// </summary>
        public async void UpdateValue()
        {
            decimal amt = Amount.DecimalParseResourceCulture() ?? 0m;
            // Clearing TempQrCode goes through its setter, which re-enables the right menu and
            // clears IsQrCodeAvailable until a new payload is set.
            TempQrCode = "";
            if (amt > 0)
            {
                StatusText = AppResource.Sell_Status_CreatingTransaction.ToLower();

                try
                {
                    _transactionInfo = await TransactionService.MerchantCreateTransaction(new MerchantTransactionIntent
                    {
                        Amount = amt,
                        CurrencyCode = AccountDetails.CurrencyCode
                    });
                    // A null result is turned into an exception, so it takes the same path as a
                    // failed call: the generic alert shows and no QR code is built.
                    if (_transactionInfo == null) throw new Exception("Cancel");
                }
                catch (Exception e)
                {
                    HandleException(e, AppResource.Error_Other, errorMessage => AlertService.Alert(errorMessage));
                    return;
                }

                StatusText = AppResource.Sell_Status_WaitingForScan.ToLower();

                TempQrCode = string.Empty;
                if (_transactionInfo != null)
                {
                    // Pipe-separated QR payload: prefix, version tag, transaction id, currency,
                    // amount, account number and upper-cased account name. The amount is written
                    // in the invariant culture, so 12.5m appears as "12.5" on every phone.
                    TempQrCode = $"BCQR|bc1.0|{_transactionInfo.TransactionId}|{AccountDetails.CurrencyCode}|{amt.ToString(System.Globalization.CultureInfo.InvariantCulture)}|{AccountDetails.AccountNumber}|{AccountDetails.AccountName.ToUpper()}";

                    // A fresh source is needed after any earlier cancellation, whether from an
                    // amount edit, a failed lookup or completion; otherwise the new loop would
                    // exit at once.
                    if (_checkTransactionStatusTokenSource == null || _checkTransactionStatusToken.IsCancellationRequested)
                    {
                        _checkTransactionStatusTokenSource = new CancellationTokenSource();
                        _checkTransactionStatusToken = _checkTransactionStatusTokenSource.Token;
                    }

                    // Must follow the assignment of _transactionInfo, because the polling loop
                    // looks up its TransactionId.
                    CheckTransactionStatus();
                }

                IsAmountConfirmed = true;
                // Reads the backing field, which the TempQrCode setter has just written. If a
                // payload exists, it is published to QrCode and manual entry is hidden.
                ShowEnterTextInstruction = string.IsNullOrWhiteSpace(_tempQrCode);
                if (!ShowEnterTextInstruction)
                {
                    QrCode = TempQrCode;
                    ShowManualEntryNavigation = false;
                }
            }
            else
            {
                ValidateAmount();
            }
        }

        /// <summary>
        /// Cancels only when a source exists; calling Cancel again on an already-cancelled source
        /// has no further effect.
        /// </summary>
        private void CancelToken()
        {
            if (_checkTransactionStatusTokenSource != null && _checkTransactionStatusToken.CanBeCanceled)
                _checkTransactionStatusTokenSource.Cancel();
        }

        /// <summary>
        /// Only "manualSale" falls through to the navigation below, and only when no QR code is
        /// showing. "cancel" resets the entry fields, "update" submits the amount, and any other
        /// code goes to the base class.
        /// </summary>
        public override void MainMenuButtonPressed(string code)
        {
            switch (code)
            {
                case "manualSale":
                    if (IsQrCodeAvailable) return;
                    break;

                case "cancel":
                    // Going through the Amount setter also un-confirms the amount, re-validates it
                    // and cancels any running poll.
                    Amount = "";
                    AmountError = "";
                    ShowEnterTextInstruction = true;
                    IsAmountError = false;
                    TempQrCode = string.Empty;
                    ShowManualEntryNavigation = true;
                    return;

                case "update":
                    UpdateValue();
                    return;

                default:
                    base.MainMenuButtonPressed(code);
                    return;
            }

            // Stops polling before leaving this screen, so the loop no longer updates its view.
            CancelToken();

            // A completed sale goes to the notification screen with the transaction; any other
            // state opens the manual-entry screen.
            if (_transactionInfo != null && _transactionInfo.Status == OnlineTransactionStatus.Completed)
            {
                _transactionInfo.AmountDouble = (double) _transactionInfo.Amount;
                _transactionInfo.CustomerCardNumber = AccountDetails.CardNumber;
                // The name the server returned as CustomerName is copied into both merchant fields
                // before CustomerName is overwritten with this account's card name, so the order
                // of these assignments matters.
                _transactionInfo.MerchantName = _transactionInfo.CustomerName;
                _transactionInfo.MerchantAccountName = _transactionInfo.CustomerName;

                _transactionInfo.CustomerName = AccountDetails.CardName;
                _transactionInfo.CustomerAccountName = AccountDetails.AccountName;
                _transactionInfo.TrxType = OnlineTransactionType.ProcessSale;
                NavigationService.Navigate<TransactionNotificationViewModel, OnlineTransactionInfo>(_transactionInfo);
            }
            else
            {
                NavigationService.Navigate<SaleManualEntryViewModel>();
            }
        }

        /// <summary>
        /// Starts a background loop. Each round waits PollingDuration seconds, fetches the
        /// transaction by id and maps its status onto the view. The loop stops once the token is
        /// cancelled. The token passed to StartNew only prevents a start that is already cancelled,
        /// and the delay itself takes no token, so a cancellation is noticed at the next loop
        /// check.
        /// </summary>
        private void CheckTransactionStatus()
        {
            Task.Factory.StartNew(async () =>
            {
                while (!_checkTransactionStatusToken.IsCancellationRequested)
                {
                    // Unwrap awaits the lookup itself, so the next delay starts only after it ends.
                    await Task.Delay(TimeSpan.FromSeconds(PollingDuration)).ContinueWith(async arg =>
                    {
                        try
                        {
                            _transactionInfo = await TransactionService.GetTransactionInfo(_transactionInfo.TransactionId);
                            // A null lookup becomes an exception, so it follows the failure path:
                            // polling is cancelled and the generic alert shows.
                            if (_transactionInfo == null) throw new Exception("Cancel token");
                        }
                        catch (Exception e)
                        {
                            CancelToken();
                            HandleException(e, AppResource.Error_Other, errorMessage => AlertService.Alert(errorMessage));
                            return;
                        }

                        // Any status other than these three leaves the view unchanged, and polling
                        // continues.
                        switch (_transactionInfo.Status)
                        {
                            case OnlineTransactionStatus.Created:
                                StatusText = AppResource.Sell_Status_WaitingForScan.ToLower();
                                break;

                            case OnlineTransactionStatus.Processing:
                                UpdateViewForProcessing();
                                break;

                            case OnlineTransactionStatus.Completed:
                                UpdateViewForCompletedSale();
                                // On completion both polling and the clock stop, so the paid
                                // screen keeps the time of completion.
                                CancelToken();
                                _updateDateTimeTimer.Stop();
                                break;
                        }
                    }).Unwrap();
                }
            }, _checkTransactionStatusToken);
        }

        /// <summary>
        /// Replaces the account-name panel with the amount being paid and shows the payer's name
        /// while the payment is in progress.
        /// </summary>
        private void UpdateViewForProcessing()
        {
            HeaderTitle = AppResource.Sell_Status_Processing;
            AccountNameTitle = AppResource.Sell_AmountBeingPaid.ToUpper();
            AccountName = ViewHelper.FormatTradeCurrency(_transactionInfo.Amount);
            IsNotYetProcessing = false;
            CustomerTitle = AppResource.CustomersName.ToUpper();
            CustomerName = _transactionInfo.CustomerName.ToUpper();
            StatusText = AppResource.Sell_Status_WaitingForPayment.ToLower();
        }

        /// <summary>
        /// Sets the final paid state. Clearing TempQrCode re-enables the right menu through its
        /// setter, and that button now reads Email. The status line shows the authorization number.
        /// </summary>
        private void UpdateViewForCompletedSale()
        {
            HeaderTitle = AppResource.Sell_Status_Paid;
            EnterText = "";
            AmountText = "";
            TempQrCode = "";
            ShowTick = true;
            ShowManualEntryNavigation = true;
            RightButtonText = AppResource.Common_Email.ToUpper();
            IsNotYetProcessing = false;
            IsPaymentCompleted = true;
            AccountNameTitle = AppResource.Sell_AmountPaid.ToUpper();
            AccountName = ViewHelper.FormatTradeCurrency(_transactionInfo.Amount);
            CustomerTitle = AppResource.CustomersName.ToUpper();
            CustomerName = _transactionInfo.CustomerName.ToUpper();
            StatusText = $"{AppResource.Sell_AuthCode.ToUpper()}: {_transactionInfo.AuthNumber}"; // "AUTH: 123456";
        }

        /// <summary>
        /// Cancels polling if the token can be cancelled and stops the clock, then closes this view
        /// model rather than the one passed in.
        /// </summary>
        public override void Close(MvxViewModel mvxViewModel)
        {
            if (_checkTransactionStatusToken.CanBeCanceled)
                _checkTransactionStatusTokenSource.Cancel();

            _updateDateTimeTimer.Stop();
            base.Close(this);
        }

        public string AccountNameTitle
        {
            get => _accountNameTitle;
            set => SetProperty(ref _accountNameTitle, value);
        }

        public string AccountName
        {
            get => _accountName;
            set => SetProperty(ref _accountName, value);
        }

        public string AmountTitle
        {
            get => _amountTitle;
            set => SetProperty(ref _amountTitle, value);
        }

        public string CustomerTitle
        {
            get => _customerTitle;
            set => SetProperty(ref _customerTitle, value);
        }

        public string AmountPlaceholder
        {
            get => _amountPlaceholder;
            set => SetProperty(ref _amountPlaceholder, value);
        }

        /// <summary>
        /// The setter cleans the text with ResourceProvider, un-confirms the amount, raises the
        /// change notification even when the value is the same, re-validates and cancels any
        /// running poll. Typing after a QR code is shown therefore stops its status updates.
        /// </summary>
        public string Amount
        {
            get => _amount;
            set
            {
                _amount = ResourceProvider.CleanCurrencyString(value);
                IsAmountConfirmed = false;
                RaisePropertyChanged(() => Amount);
                ValidateAmount();
                if (_checkTransactionStatusToken.CanBeCanceled)
                    _checkTransactionStatusTokenSource.Cancel();
            }
        }

        public string AmountError
        {
            get => _amountError;
            set => SetProperty(ref _amountError, value);
        }

        public string EnterText
        {
            get => _enterText;
            set => SetProperty(ref _enterText, value);
        }

        public string AmountText
        {
            get => _amountText;
            set => SetProperty(ref _amountText, value);
        }

        public string CustomerName
        {
            get => _customerName;
            // IsCustomerNameAvailable is computed from this value, so its change notification is
            // raised here as well.
            set
            {
                SetProperty(ref _customerName, value);
                RaisePropertyChanged(() => IsCustomerNameAvailable);
            }
        }

        public string StatusText
        {
            get => _statusText;
            set => SetProperty(ref _statusText, value);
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

        /// <summary>
        /// A payload that is not blank disables the right menu and sets IsQrCodeAvailable, which
        /// blocks "manualSale". The two checks differ: a whitespace-only value such as " " leaves
        /// the menu enabled but still sets IsQrCodeAvailable to true.
        /// </summary>
        public string TempQrCode
        {
            get => _tempQrCode;
            set
            {
                SetProperty(ref _tempQrCode, value);
                RightMenuEnabled = string.IsNullOrWhiteSpace(value);
                IsQrCodeAvailable = !String.IsNullOrEmpty(value);
            }
        }

        public string QrCode
        {
            get => _qrCode;
            set => SetProperty(ref _qrCode, value);
        }

        public bool ShowTick
        {
            get => _showTick;
            set => SetProperty(ref _showTick, value);
        }

        public bool IsAmountError
        {
            get => _isAmountError;
            set => SetProperty(ref _isAmountError, value);
        }

        public bool IsAmountConfirmed
        {
            get => _isAmountConfirmed;
            set => SetProperty(ref _isAmountConfirmed, value);
        }

        public bool ShowManualEntryNavigation
        {
            get => _showManualEntryNavigation;
            set => SetProperty(ref _showManualEntryNavigation, value);
        }

        public bool IsQrCodeAvailable
        {
            get => _isQrCodeAvailable;
            // Only the TempQrCode setter changes this value.
            private set => SetProperty(ref _isQrCodeAvailable, value);
        }

        public bool IsNotYetProcessing
        {
            get => _isNotYetProcessing;
            set => SetProperty(ref _isNotYetProcessing, value);
        }

        public bool IsPaymentCompleted
        {
            get => _isPaymentCompleted;
            set => SetProperty(ref _isPaymentCompleted, value);
        }

        public bool ShowEnterTextInstruction
        {
            get => _showEnterTextInstruction;
            set => SetProperty(ref _showEnterTextInstruction, value);
        }

        public bool IsCustomerNameAvailable => !String.IsNullOrEmpty(CustomerName);
    }
}
