/*
 * Confirms a manual sale that was entered on another screen. Prepare stores the ConfirmSaleParam
 * and starts ValidateMerchant, which validates the card and account name and then creates a manual
 * sale; when that succeeds, the accept checkbox appears. Ticking Accepted enables Confirm, whose
 * "pay" code runs PayMember. PayMember completes the sale, can save the card to the address book,
 * and publishes ClearManualEntryMessage. After success, Email sends the transaction to the
 * notification screen. _saleParams, _saleCustomer and _transaction are filled in that order and
 * shared across these steps.
 */
using System;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Extensions;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.OtherResources;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.Services;
using MvvmCross.ViewModels;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    /// <summary>
    /// Input to Prepare. Amount is a double that is converted to decimal before it is sent or
    /// formatted. AccountName is replaced by the validated name, and SaveToAddressBook makes
    /// PayMember store the card after a successful sale.
    /// </summary>
    public class ConfirmSaleParam
    {
        public string CardNumber { get; set; }
        public double Amount { get; set; }
        public string CurrencyCode { get; set; }
        public string TradeSymbol { get; set; }
        public string AccountName { get; set; }
        public bool SaveToAddressBook { get; set; }
    }

    public class SaleConfirmViewModel : BaseViewModel<ConfirmSaleParam>, IBaseViewModel
    {
        private ConfirmSaleParam _saleParams;
        /// <summary>
        /// An empty instance from the constructor until CreateManualSale replaces it;
        /// CompleteManualSale later replaces it again.
        /// </summary>
        private OnlineTransactionInfo _transaction;
        private Timer _updateDateTimeTimer;
        /// <summary>
        /// Set by ValidateMerchant; its AccountName fills the merchant fields when the notification
        /// is sent.
        /// </summary>
        private GBTransaction _saleCustomer;
        private string _pleaseConfirmText;
        private string _memberHeading;
        private string _payeeHeading;
        private string _memberName;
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

        protected override string VmName => "SaleConfirmViewModel";

        /// <summary>
        /// The one-second clock starts at construction, before Prepare runs; a successful payment
        /// or Close stops it.
        /// </summary>
        public SaleConfirmViewModel()
        {
            _transaction = new OnlineTransactionInfo();
            UpdateDateTime();
        }

        /// <summary>
        /// Email and Confirm both start disabled. Ticking Accepted enables Confirm, and only a
        /// completed sale enables Email.
        /// </summary>
        protected override void LanguageChanged(string vmName)
        {
            HeaderTitle = AppResource.SaleConfirm_BannerTitle;
            LeftImageHeader = Images.credit_card;

            PleaseConfirmText = AppResource.PayConfirm_ConfirmDetails.ToUpper();
            StatusMessage = "";

            LocalDateTimeHeading = AppResource.Common_LocalDateTimeHeading.ToUpper();
            LocalDateTime = DateTimeHelper.LocalizedDateTime(DateTime.Now);

            CenterButtonText = AppResource.Common_Email.ToUpper();
            CenterButtonParameter = "sendNotification";
            RightButtonText = AppResource.Common_Confirm.ToUpper();
            RightButtonParameter = "pay";
            RightMenuEnabled = false;
            CenterMenuEnabled = false;
        }

        /// <summary>
        /// Blanks every result field so that nothing stale shows while validation runs.
        /// ValidateMerchant is async void, so Prepare returns before validation finishes.
        /// </summary>
        public override void Prepare(ConfirmSaleParam parameter)
        {
            _saleParams = parameter;
            MemberHeading = AppResource.SaleConfirm_Validating.ToUpper();
            MemberName = "";
            ErrorMessage = "";
            PayeeHeading = "";
            PaymentAmount = "";
            AuthorizationHeading = "";
            AuthorizationCode = "";
            ShowAcceptCheckBox = false;
            ShowCompletedTick = false;
            ValidateMerchant();
        }

        public void UpdateDateTime()
        {
            _updateDateTimeTimer = new Timer(() => { LocalDateTime = DateTimeHelper.LocalizedDateTime(DateTime.Now); }, TimeSpan.FromMilliseconds(1000));
            _updateDateTimeTimer.Start();
        }

        /// <summary>
        /// Makes two service calls in sequence. A null result from either call ends the method and
        /// leaves the current heading on screen. An ErrorMessage on the validation result, or an
        /// unsuccessful create result, shows the invalid-account view. Exceptions go to
        /// HandleException.
        /// </summary>
        public async void ValidateMerchant()
        {
            try
            {
                _saleCustomer = await TransactionService.ValidateMerchant(
                    new GBTransaction
                    {
                        MerchantAccount = _saleParams.CardNumber,
                        AccountName = _saleParams.AccountName
                    });
                if (_saleCustomer == null) return;

                if (String.IsNullOrWhiteSpace(_saleCustomer.ErrorMessage))
                {
                    // The validated name replaces the entered one, so the manual sale, MemberName
                    // and any address-book entry all use it.
                    _saleParams.AccountName = _saleCustomer.AccountName;
                    ErrorMessage = "";
                    MemberHeading = AppResource.CreatingTransaction.ToUpper();
                    AmountHeading = AppResource.SaleConfirm_Heading2.ToUpper();
                    MemberName = _saleParams.AccountName;
                    // Formatted with the sale's trade symbol and currency code, as no transaction
                    // exists yet.
                    PaymentAmount = ViewHelper.FormatTradeCurrency(Convert.ToDecimal(_saleParams.Amount), true, _saleParams.TradeSymbol, _saleParams.CurrencyCode);

                    // The double amount is cast to decimal for the request; for example, 12.5
                    // becomes 12.5m.
                    var transDetails = new ManualTransactionIntent
                    {
                        CardNumber = _saleParams.CardNumber,
                        AccountName = _saleParams.AccountName,
                        Amount = (decimal)_saleParams.Amount,
                        CurrencyCode = _saleParams.CurrencyCode
                    };
                    _transaction = await TransactionService.CreateManualSale(transDetails);
                    if (_transaction == null) return;

                    // Only a successful create shows the checkbox, which is the only way the user
                    // can enable Confirm.
                    if (_transaction.Result == OnlineTransactionResult.Successful)
                    {
                        MemberHeading = AppResource.SaleConfirm_Heading1.ToUpper();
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
            catch (Exception e)
            {
                HandleException(e, AppResource.Error_Other);
            }
        }

        /// <summary>
        /// Replaces the view with the failure message and hides the checkbox, so Confirm cannot be
        /// enabled from this state.
        /// </summary>
        private void ShowInvalidAccount()
        {
            PleaseConfirmText = AppResource.UnableToCompleteTransaction;
            MemberHeading = "";
            ErrorMessage = AppResource.PleaseContactYourNationalHeadOffice;
            AmountHeading = "";
            PaymentAmount = "";
            AuthorizationHeading = "";
            AuthorizationCode = "";
            StatusMessage = "";
            ShowAcceptCheckBox = false;
        }

        /// <summary>
        /// Completes the sale created during validation, using its TransactionId. A result that
        /// carries an AuthNumber counts as success, and any other result shows the failure view. A
        /// null result returns with the checkbox already hidden and nothing else changed.
        /// </summary>
        public async void PayMember()
        {
            PleaseConfirmText = AppResource.Common_Processing.ToUpper();

            // Unticking disables Confirm, so a second tap cannot complete the sale twice.
            ShowAcceptCheckBox = false;
            Accepted = false;
            try
            {
                _transaction = await TransactionService.CompleteManualSale(
                    new CurrentOnlineTransactionDto { TransactionId = _transaction.TransactionId });

                if (_transaction == null) return;

                // TrxType is set here so that the Email path can pass the transaction to the
                // notification screen as a sale.
                _transaction.TrxType = OnlineTransactionType.ProcessSale;
                if (_transaction != null && _transaction.AuthNumber != null)
                {
                    ErrorMessage = "";
                    HeaderTitle = AppResource.SaleCompleted_BannerTitle;

                    PleaseConfirmText = AppResource.Common_Congratulations.ToUpper();
                    MemberHeading = AppResource.SaleCompleted_PaidHeading.ToUpper();
                    MemberName = _transaction.CustomerName;
                    AmountHeading = AppResource.SaleConfirm_Heading2.ToUpper();
                    PaymentAmount = ViewHelper.FormatTradeCurrency(_transaction.Amount);
                    AuthorizationHeading = AppResource.AuthorizationNumber.ToUpper();
                    AuthorizationCode = _transaction.AuthNumber == null ? "" : _transaction.AuthNumber.ToString();

                    // The save runs only after the sale has completed. Its result changes only the
                    // status text.
                    if (_saleParams.SaveToAddressBook)
                    {
                        StatusMessage = AppResource.PayConfirm_AddingToAddressBook.ToUpper();
                        var newAddressBookEntry = new AddressBook
                        {
                            AccountOrCardNumber = _saleParams.CardNumber,
                            MemberName = _saleParams.AccountName
                        };
                        var addedAddressBookEntry = await AddressBookService.SaveToAddressBook(newAddressBookEntry);

                        // A null result or an Id of 0 means the entry was not stored.
                        if (addedAddressBookEntry != null && addedAddressBookEntry.Id != 0)
                        {
                            StatusMessage = AppResource.PayConfirm_AddressBookUpdated.ToUpper();
                        }
                        else
                        {
                            StatusMessage = AppResource.PayConfirm_AddressBookNotUpdated.ToUpper();
                        }
                    }

                    // On success the tick shows, the clock freezes at the completion time, Email
                    // is enabled, and ClearManualEntryMessage is published through Messenger.
                    ShowCompletedTick = true;
                    _updateDateTimeTimer.Stop();
                    CenterMenuEnabled = true;

                    Messenger.Publish(new ClearManualEntryMessage(this));
                }
                else
                {
                    // Clears the amount and member details and shows the contact message; Email
                    // stays disabled.
                    PleaseConfirmText = AppResource.PaymentCompleted_Failed;
                    MemberHeading = "";
                    MemberName = "";
                    AmountHeading = "";
                    PaymentAmount = "";
                    ErrorMessage = AppResource.PleaseContactYourNationalHeadOffice;
                    ShowCompletedTick = false;
                    CenterMenuEnabled = false;
                }
            }
            catch (Exception e)
            {
                HandleException(e, AppResource.Error_Other);
            }
        }

        /// <summary>
        /// "middle" and "sendNotification" share the Email path. "pay" disables Confirm before
        /// PayMember starts, so a second tap cannot start another completion.
        /// </summary>
        public override void MainMenuButtonPressed(string code)
        {
            switch (code)
            {
                case "middle":
                case "sendNotification":
                    // Fills the merchant side from the validation result and the entered card
                    // number, and the customer side from the signed-in account. This depends on
                    // _saleCustomer, which ValidateMerchant sets.
                    _transaction.MerchantName = _saleCustomer.AccountName;
                    _transaction.MerchantAccountName = _saleCustomer.AccountName;
                    _transaction.MerchantCardNumber = _saleParams.CardNumber;
                    _transaction.MerchantAccountNumber = _saleParams.CardNumber;

                    _transaction.CustomerCardNumber = AccountDetails.CardNumber;
                    _transaction.CustomerAccountName = AccountDetails.AccountName;
                    _transaction.CustomerAccountNumber = AccountDetails.AccountNumber;
                    _transaction.CustomerName = AccountDetails.CardName;

                    // The notification screen receives a double copy of the decimal amount.
                    _transaction.AmountDouble = (double) _transaction.Amount;
                    NavigationService.Navigate<TransactionNotificationViewModel, OnlineTransactionInfo>(_transaction);
                    break;

                case "pay":
                    RightMenuEnabled = false;
                    PayMember();
                    break;

                default:
                    base.MainMenuButtonPressed(code);
                    break;
            }
        }

        /// <summary>
        /// Stops the clock before closing this view model.
        /// </summary>
        public override void Close(MvxViewModel mvxViewModel)
        {
            _updateDateTimeTimer.Stop();
            base.Close(this);
        }

        public string PleaseConfirmText
        {
            get => _pleaseConfirmText;
            set => SetProperty(ref _pleaseConfirmText, value);
        }

        public string MemberHeading
        {
            get => _memberHeading;
            set => SetProperty(ref _memberHeading, value);
        }

        public string PayeeHeading
        {
            get => _payeeHeading;
            set => SetProperty(ref _payeeHeading, value);
        }

        public string MemberName
        {
            get => _memberName;
            set => SetProperty(ref _memberName, value);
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
        /// The Confirm button follows the checkbox. RightMenuEnabled is set before the change
        /// check, so it is written even when the value is unchanged.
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
    }
}
