/*
 * Supplies the OidcClient browser used to run sign-in flows.
 */
using IdentityModel.OidcClient.Browser;

namespace Ellalia.Mobile.Droid.Services
{
    public interface IBrowserService
    {
        IBrowser BrowserDelegate { get; }
    }
}
