namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// A sale the merchant enters by the customer's card number and name.
    /// </summary>
    public class ManualTransactionIntent
    {
        public string CardNumber { get; set; }

        public string AccountName { get; set; }

        public decimal Amount { get; set; }

        public string CurrencyCode { get; set; }
    }
}
