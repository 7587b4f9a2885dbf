namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// Names the online transaction to process, update or complete.
    /// </summary>
    public class CurrentOnlineTransactionDto
    {
        public int TransactionId { get; set; }
    }
}
