/*
 * Carries one transaction's details to the server, which IEmailService sends either as a pay
 * notification or as a sale notification. The class holds only settable data and no logic, so the
 * caller fills every field before the call, and the two Copy flags decide which addresses receive
 * the message.
 */
using System;

namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// Asks the server to email a transaction's details to the member and/or another address.
    /// </summary>
    public class TransactionNotification
    {
        public int CustomerPersonId { get; set; }

        public string CustomerName { get; set; }

        public string CustomerAccountName { get; set; }

        public string CustomerCardNumber { get; set; }

        public string CustomerEmail { get; set; }

        public string AuthNo { get; set; }

        /// <summary>
        /// Amount and FormattedAmount are set separately, and nothing here keeps the text in step
        /// with the number.
        /// </summary>
        public decimal Amount { get; set; }

        public string FormattedAmount { get; set; }

        public string TradeCurrency { get; set; }

        public string CurrencyTradeSymbol { get; set; }

        public string MerchantName { get; set; }

        public string MerchantAccountName { get; set; }

        public string MerchantAccountNumber { get; set; }

        public string Email1 { get; set; }

        public bool CopyToRegisteredEmail { get; set; }

        public bool CopyToFollowingEmail { get; set; }

        public string AdditionalInformation { get; set; }

        public DateTime TransactionDate { get; set; }
    }
}
