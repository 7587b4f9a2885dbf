/*
 * Values 0 to 3 without [Flags]; All is its own member, not a combination.
 */
namespace Ellalia.Mobile.AppXF.Enums
{
    public enum ValidateType
    {
        Amount,
        AccountName,
        AccountNumber,
        All
    }
}
