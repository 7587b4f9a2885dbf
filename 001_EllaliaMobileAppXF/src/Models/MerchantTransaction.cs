using System;

namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// One line of an eVoucher's transaction list.
    /// </summary>
    public class MerchantTransaction
    {
        public DateTime TransactionDate { get; set; }

        public string Description { get; set; }

        public decimal Amount { get; set; }
    }
}
