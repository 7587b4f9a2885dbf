namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// A payment the customer starts to the merchant's account number.
    /// </summary>
    public class CustomerTransactionIntent
    {
        public string AccountNumber { get; set; }

        public string CurrencyCode { get; set; }

        public decimal Amount { get; set; }
    }
}
