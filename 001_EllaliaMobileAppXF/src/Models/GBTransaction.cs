namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// A merchant check or pay-member request; the reply carries the canonical number and name.
    /// A blank ErrorMessage means valid.
    /// </summary>
    public class GBTransaction
    {
        public string MerchantAccount { get; set; }

        public string AccountName { get; set; }

        public string ErrorMessage { get; set; }

        public bool IsProcessed { get; set; }
    }
}
