/*
 * Searches directory listings by category, language and place, and manages favourites. It also
 * holds search state that screens set and read: whether to use a chosen origin, the origin itself,
 * and listings chosen in advance.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Models;

namespace Ellalia.Mobile.AppXF.Services
{
    public interface IDirectoryService
    {
        bool UseSearchOrigin { get; set; }

        GeoPoint SearchOrigin { get; set; }

        List<DirectoryListing> PreselectedDirectoryListings { get; set; }

        Task<List<string>> GetLocationSuggestions(int countryId, string search);

        Task<int> AddFavourite(string listingId, int personId, int countryId);

        Task<DirectoryListing> RemoveFavourite(int favouriteId);

        /// <summary>
        /// At most maxTop listings are requested, 200 by default. The overload below has the same
        /// limit.
        /// </summary>
        Task<List<DirectoryListing>> GetNearMeDirectoryListings(Category category, Language language, GeoPoint where, int maxTop = 200);

        Task<List<DirectoryListing>> GetDirectoryListings(Category category, Language language, GeoPoint where, int maxTop = 200);

        /// <summary>
        /// This overload takes the country name and the place as text instead of a GeoPoint, and it
        /// has no limit argument.
        /// </summary>
        Task<List<DirectoryListing>> GetDirectoryListings(string countryName, Category category, Language language, string where);

        Task<List<DirectoryListing>> GetFavouriteDirectoryListings();
    }
}
