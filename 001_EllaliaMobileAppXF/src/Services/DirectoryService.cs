/*
 * Wraps the web service's directory calls: location suggestions, adding and removing favourites, a
 * single listing, and listing searches by location or by country and place name. Each method
 * forwards its arguments, awaits the response and hands back its Content, so a response without
 * content reaches the caller as null. UseSearchOrigin, SearchOrigin and
 * PreselectedDirectoryListings only hold search state for other callers to read and set; no method
 * here uses them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Models;
using MvvmCross;

namespace Ellalia.Mobile.AppXF.Services
{
    public class DirectoryService : IDirectoryService
    {
        /// <summary>
        /// Resolved from the MvvmCross container on every read, so each call uses whatever
        /// IWebService is registered at that moment.
        /// </summary>
        private IWebService WebService => Mvx.IoCProvider.Resolve<IWebService>();

        public bool UseSearchOrigin { get; set; }
        public GeoPoint SearchOrigin { get; set; }
        public List<DirectoryListing> PreselectedDirectoryListings { get; set; }

        public async Task<List<string>> GetLocationSuggestions(int countryId, string search)
        {
            var result = await WebService.GetLocationSuggestions(countryId, search);
            return result.Content;
        }

        /// <summary>
        /// Builds the favourite request from the three arguments, so the listing id travels as
        /// DirectoryId.
        /// </summary>
        public async Task<int> AddFavourite(string listingId, int personId, int countryId)
        {
            var addFavourite = new FavoriteParams()
            {
                DirectoryId = listingId,
                PersonId = personId,
                CountryId = countryId
            };

            var response = await WebService.AddFavourite(addFavourite);
            var mybcFavourite = response.Content;
            // Returns the new favourite's Id, or -1 when the response carries no content, so
            // callers must treat -1 as "not added".
            return mybcFavourite != null ? mybcFavourite.Id : -1;
        }

        public async Task<DirectoryListing> RemoveFavourite(int favouriteId)
        {
            var result = await WebService.RemoveFavourite(favouriteId);
            return result.Content;
        }

        public async Task<DirectoryListing> GetListing(string id)
        {
            var result = await WebService.GetListing(id);
            return result.Content;
        }

        /// <summary>
        /// maxTop caps the number of listings asked for and defaults to 200.
        /// </summary>
        public async Task<List<DirectoryListing>> GetNearMeDirectoryListings(Category category, Language language, GeoPoint where, int maxTop = 200)
        {
            var result = await WebService.GetNearMeDirectoryListings(category, language, where, maxTop);
            return result.Content;
        }

        public async Task<List<DirectoryListing>> GetDirectoryListings(Category category, Language language, GeoPoint where, int maxTop = 200)
        {
            var result = await WebService.GetDirectoryListings(category, language, where, maxTop);
            return result.Content;
        }

        public async Task<List<DirectoryListing>> GetDirectoryListings(string countryName, Category category, Language language, string where)
        {
            // Both text arguments are trimmed before sending, so " Sydney " is sent as "Sydney";
            // neither may be null, since Trim is called on them.
            var result = await WebService.GetDirectoryListings(countryName.Trim(), category, language, where.Trim());
            return result.Content;
        }

        public async Task<List<DirectoryListing>> GetFavouriteDirectoryListings()
        {
            var result = await WebService.GetFavouriteDirectoryListings();
            // Null when the account has no PersonId.
            return result?.Content;
        }
    }
}
