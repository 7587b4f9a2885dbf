/*
 * Login flow states; an unset field reads as Successful, the 0 value.
 */
namespace Ellalia.Mobile.AppXF.Enums
{
    public enum LoginStateEnum
    {
        Successful,
        NotRegistered,
        Restricted,
        Failed,
        LoggingIn,
        OutdatedVersion,
        ReLogin
    }
}
