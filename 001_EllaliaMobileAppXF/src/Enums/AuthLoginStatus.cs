/*
 * Outcome of a sign-in attempt; Success is the default value, 0.
 */
namespace Ellalia.Mobile.AppXF.Enums
{
    public enum AuthLoginStatus
    {
        Success,
        Failed,
        Canceled
    }
}
