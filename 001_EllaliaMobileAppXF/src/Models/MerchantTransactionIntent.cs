namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// A sale the merchant starts; the customer pays it by scanning its QR code.
    /// </summary>
    public class MerchantTransactionIntent
    {
        public decimal Amount { get; set; }

        public string CurrencyCode { get; set; }
    }
}
