/*
 * Why the server refused an account; carried in WebServiceAccountException.Status.
 */
namespace Ellalia.Mobile.AppXF.Enums
{
    public enum AccountStatus
    {
        NotRegistered,
        Restricted
    }
}
