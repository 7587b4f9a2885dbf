using System;

namespace Ellalia.Mobile.AppXF.Constants
{
    /// <summary>
    /// The app's addresses. ELLALIA_SERVER (e.g. "http://127.0.0.1:5080") and ELLALIA_SIGNIN
    /// (host[:port], served over https) are read from the environment on every use, so they can be
    /// set before the app starts; placeholder hosts are used when they are not set.
    /// </summary>
    public static class UrlConstants
    {
        private static string Server => Setting("ELLALIA_SERVER", "https://api.ellalia.example").TrimEnd('/');

        public static string MyBcBaseUrl => Server + "/api";

        public static string MarketplaceBaseUrl => Server + "/marketplace";

        public static string Auth0Domain => Setting("ELLALIA_SIGNIN", "login-tenant.example").TrimEnd('/');

        public const string Auth0ClientId = "ellalia-mobile";

        // Web pages opened in a browser, not API addresses.
        public static string MarketplaceGoShoppingUrl => Server + "/shop";

        public static string MarketplaceSearchUrl => Server + "/shop/search";

        public static string MarketplaceeVoucherUrl => Server + "/shop/evouchers";

        public static string bRewardsRedeemUrl => Server + "/rewards/redeem";

        private static string Setting(string name, string fallback)
        {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrWhiteSpace(value) ? fallback : value.Trim();
        }
    }
}
