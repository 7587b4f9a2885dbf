/*
 * Kept in OnlineTransactionInfo.TrxType, which JSON skips, so the app assigns it.
 */
namespace Ellalia.Mobile.AppXF.Enums
{
    public enum OnlineTransactionType
    {
        PayMember = 0,
        ProcessSale = 1
    }
}
