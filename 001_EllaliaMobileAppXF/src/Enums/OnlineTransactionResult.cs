/*
 * OnlineTransactionInfo.Result; a reply with no Result reads as Successful, the 0 value.
 */
namespace Ellalia.Mobile.AppXF.Enums
{
    public enum OnlineTransactionResult
    {
        Successful = 0,
        Failed = 1
    }
}
