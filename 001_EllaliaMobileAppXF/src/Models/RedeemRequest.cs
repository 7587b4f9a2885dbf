/*
 * Holds the amount and transaction id sent when an eVoucher is redeemed.
 */
namespace Ellalia.Mobile.AppXF.Models
{
    public class RedeemRequest
    {
        public decimal Amount { get; set; }

        public string TransactionId { get; set; }
    }
}
