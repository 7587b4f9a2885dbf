/*
 * Supplies the browser that DeviceLocaleService hands to Auth0Client, creating one
 * CustomAuth0BrowserWithExtraParams on first read and returning that same instance afterwards.
 */
namespace Ellalia.Mobile.Droid.Services
{
    using Ellalia.Mobile.Droid.Services.Auth0;
    using IdentityModel.OidcClient;
    using IdentityModel.OidcClient.Browser;

    public class BrowserService : IBrowserService
    {
        private IBrowser _browserDelegate;

        public IBrowser BrowserDelegate
        {
            get
            {
                if (_browserDelegate == null)
                {
                    _browserDelegate = new CustomAuth0BrowserWithExtraParams();
                }

                return _browserDelegate;
            }
        }
    }
}
