namespace Ellalia.Mobile.AppXF.Extensions
{
    public static class IntExtensions
    {
        /// <summary>
        /// The server's id for a country the app knows by id; both use the same ids.
        /// </summary>
        public static int ToDBCountryId(this int countryId)
        {
            return countryId;
        }
    }
}
