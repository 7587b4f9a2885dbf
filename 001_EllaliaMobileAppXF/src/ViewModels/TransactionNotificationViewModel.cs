/*
 * Lets the user email a notice about an online transaction that Prepare hands in. The right-menu
 * Send button is re-evaluated whenever the email address or the send-to-my-address switch changes.
 * Send builds a TransactionNotification from the prepared transaction, the current user and the
 * form fields. It then calls the pay or sale email method depending on the transaction type. Done
 * returns to the main screen.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System.Linq;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.Services;
using Ellalia.Mobile.AppXF.OtherResources;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class TransactionNotificationViewModel : BaseViewModel<OnlineTransactionInfo>, IBaseViewModel
    {
        protected override string VmName => nameof(TransactionNotificationViewModel);

        OnlineTransactionInfo _onlineTransactionInfo;
        string _emailToSend;
        string _messageToSend;
        bool _isSendToMyAddress;

        public TransactionNotificationViewModel()
        {
            LeftImageHeader = Images.invoice;
            // Send starts disabled until a valid address or the switch enables it.
            RightMenuEnabled = false;
            CenterMenuEnabled = true;
        }

        protected override void LanguageChanged(string vmName)
        {
            HeaderTitle = AppResource.TransacationNotification_BannerTitle;
            CenterButtonText = AppResource.Common_Done.ToUpper();
            // These parameter strings are the codes that MainMenuButtonPressed switches on.
            CenterButtonParameter = "done";
            RightButtonText = AppResource.Common_Send.ToUpper();
            RightButtonParameter = "send";
        }

        public override void Prepare(OnlineTransactionInfo parameter)
        {
            // SendNotification reads this, so Prepare has to run before a send.
            _onlineTransactionInfo = parameter;
        }

        public async override void MainMenuButtonPressed(string code)
        {
            switch (code)
            {
                case "done":
                    CloseToMain();
                    break;
                case "send":
                    await SendNotification();
                    break;
                default:
                    base.MainMenuButtonPressed(code);
                    break;
            }
        }

        async Task SendNotification()
        {
            // Send is disabled and relabelled while the request runs, which blocks a second press.
            // Both are restored after the try block, whether the send succeeded or threw.
            RightMenuEnabled = false;
            RightButtonText = AppResource.TransacationNotification_SendingEmail.ToUpper();
            var sent = false;

            try
            {
                Person user = await UserService.GetUser();
                // The double amount is cast to decimal once and used for both the raw Amount and
                // the formatted display string.
                var amount = (decimal)_onlineTransactionInfo.AmountDouble;
                var formattedAmount = ViewHelper.FormatTradeCurrency(amount, true, _onlineTransactionInfo.CurrencyTradeSymbol, _onlineTransactionInfo.CurrencyCode);

                // CustomerEmail gets the account email only when the switch is on.
                // CopyToFollowingEmail is true whenever the address field is non-empty, and Email1
                // carries that same address.
                var transactionNotification = new TransactionNotification
                {
                    CustomerPersonId = user.Id,
                    CustomerName = _onlineTransactionInfo.CustomerName,
                    CustomerAccountName = _onlineTransactionInfo.CustomerAccountName,
                    CustomerCardNumber = _onlineTransactionInfo.CustomerCardNumber,
                    CustomerEmail = IsSendToMyAddress ? AccountDetails.Email : string.Empty,
                    AuthNo = _onlineTransactionInfo.AuthNumber.ToString(),
                    Amount = amount,
                    FormattedAmount = formattedAmount,
                    TradeCurrency = _onlineTransactionInfo.CurrencyCode,
                    MerchantName = _onlineTransactionInfo.MerchantAccountName,
                    MerchantAccountName = _onlineTransactionInfo.MerchantAccountName,
                    MerchantAccountNumber = _onlineTransactionInfo.MerchantAccountNumber,
                    Email1 = _emailToSend,
                    CurrencyTradeSymbol = _onlineTransactionInfo.CurrencyTradeSymbol,
                    CopyToRegisteredEmail = IsSendToMyAddress,
                    CopyToFollowingEmail = !string.IsNullOrEmpty(EmailToSend),
                    AdditionalInformation = MessageToSend,
                    TransactionDate = DateTime.Now
                };

                // PayMember and ProcessSale call different EmailService methods, and any other
                // type makes no call.
                if (_onlineTransactionInfo.TrxType == OnlineTransactionType.PayMember)
                {
                    await EmailService.SendPayNotification(transactionNotification);
                }
                else if (_onlineTransactionInfo.TrxType == OnlineTransactionType.ProcessSale)
                {
                    await EmailService.SendSaleNotification(transactionNotification);
                }
                // This line is reached only when GetUser and any email call completed without
                // throwing.
                sent = true;
            }
            catch (Exception ex)
            {
                // On failure, sent stays false, so only HandleException's error message reaches
                // the user.
                HandleException(ex, AppResource.Error_TransactionNotification_Sending);
            }

            RightMenuEnabled = true;
            RightButtonText = AppResource.Common_Send.ToUpper();

            if (sent)
                AlertService.Alert(AppResource.TransacationNotification_EmailSent);
        }

        public string EmailToSend
        {
            get => _emailToSend;
            set
            {
                SetProperty(ref _emailToSend, value);
                // The Send state is recomputed on every change to the address.
                EnableSendButton();
            }
        }

        public string MessageToSend
        {
            get => _messageToSend;
            set => SetProperty(ref _messageToSend, value);
        }

        public bool IsSendToMyAddress
        {
            get => _isSendToMyAddress;
            set
            {
                SetProperty(ref _isSendToMyAddress, value);
                EnableSendButton();
            }
        }

        void EnableSendButton()
        {
            // An address with validation errors disables Send even when the switch is on. An empty
            // field lets the switch alone decide.
            if (!string.IsNullOrEmpty(EmailToSend))
            {
                var emailValidation = ValidateEmail(EmailToSend);
                RightMenuEnabled = !emailValidation.ErrorMessages.Any();
            }
            else
                RightMenuEnabled = IsSendToMyAddress;
        }
    }
}
