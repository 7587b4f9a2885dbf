namespace Ellalia.Mobile.AppXF.Services
{
    /// <summary>
    /// Refit headers ("Name: value") naming the API each interface calls. They play no part in
    /// routing.
    /// </summary>
    public static class BaseRoutes
    {
        public const string AnonymousBaseRoute = "X-Ellalia-Api: anonymous";
        public const string AuthLoginBaseRoute = "X-Ellalia-Api: signin";
        public const string BRewardsBaseRoute = "X-Ellalia-Api: brewards";
        public const string MarketplaceBaseRoute = "X-Ellalia-Api: marketplace";
    }
}
