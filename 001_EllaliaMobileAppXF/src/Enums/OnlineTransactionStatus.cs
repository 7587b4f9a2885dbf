/*
 * OnlineTransactionInfo.Status; a reply with no Status reads as Created, the 0 value.
 */
namespace Ellalia.Mobile.AppXF.Enums
{
    public enum OnlineTransactionStatus
    {
        Created = 0,
        Processing = 1,
        Completed = 2,
        Cancelled = 3
    }
}
