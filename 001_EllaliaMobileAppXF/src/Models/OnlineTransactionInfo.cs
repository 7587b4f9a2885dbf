using Ellalia.Mobile.AppXF.Enums;
using Newtonsoft.Json;

namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// The state of an online (QR or manual) transaction. A positive TransactionId means it was
    /// created; an AuthNumber means it was paid.
    /// </summary>
    public class OnlineTransactionInfo
    {
        public int TransactionId { get; set; }

        public OnlineTransactionStatus Status { get; set; }

        public OnlineTransactionResult Result { get; set; }

        public int? AuthNumber { get; set; }

        public string ErrorMessage { get; set; }

        public decimal Amount { get; set; }

        public string CurrencyCode { get; set; }

        public string CurrencyTradeSymbol { get; set; }

        public string CustomerName { get; set; }

        public string CustomerAccountName { get; set; }

        public string CustomerAccountNumber { get; set; }

        public string CustomerCardNumber { get; set; }

        public string MerchantName { get; set; }

        public string MerchantAccountName { get; set; }

        public string MerchantAccountNumber { get; set; }

        public string MerchantCardNumber { get; set; }

        /// <summary>
        /// Set by the app after every call.
        /// </summary>
        [JsonIgnore]
        public OnlineTransactionType TrxType { get; set; }

        /// <summary>
        /// The app's copy of Amount, read when the notification email is sent.
        /// </summary>
        [JsonIgnore]
        public double AmountDouble { get; set; }
    }
}
