/*
 * Shapes for directory search and favourites. ApiDirectory and ApiDirectoryWithNearbyArray share
 * an Id and a searched reference point, and differ in whether Nearby holds one DirectoryEntry or
 * an array of them with a total. DirectoryEntry nests contact details, a display ad and a Spiel
 * with locations and categories, and each location carries a GeoLocation. FavoriteParams names a
 * person, a directory entry and an optional country.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Ellalia.Mobile.AppXF.Models
{
    public class FavoriteParams
    {
        public int? CountryId { get; set; }

        public int PersonId { get; set; }

        public string DirectoryId { get; set; }
    }

    public class ApiBase
    {
        public string Id { get; set; }
    }

    public class ApiBaseDirectory : ApiBase
    {
        public LocationSearchedReferencePoint LocationSearchedReferencePoint { get; set; }
    }

    public class ApiDirectoryWithNearbyArray : ApiBaseDirectory
    {
        public NearbyArray Nearby { get; set; }
    }

    /// <summary>
    /// Inherits Id from ApiBase, unlike Nearby, which has only a single Response and a Total.
    /// </summary>
    public class NearbyArray : ApiBase
    {
        public DirectoryEntry[] Response { get; set; }

        public int Total { get; set; }
    }

    public class ApiDirectory : ApiBaseDirectory
    {
        public Nearby Nearby { get; set; }
    }

    public class Nearby
    {
        public DirectoryEntry Response { get; set; }

        public int Total { get; set; }
    }


    public class LocationSearchedReferencePoint
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public class ResponseArray
    {
        public DirectoryEntry[] Response { get; set; }
    }

    public class ApiDirectoryFavourite
    {
        public string Id { get; set; }

        public DirectoryEntry DirectoryEntry { get; set; }
    }

    public class DirectoryEntry
    {
        public string AccountNumber { get; set; }

        public string Id { get; set; }

        public string DirectoryName { get; set; }

        public string ContactName { get; set; }

        public MainContact MainContact { get; set; }

        public Spiel Spiel { get; set; }

        public DisplayAd DisplayAd { get; set; }

        /// <summary>
        /// Nullable, so it stays null when the data gives no value for it.
        /// </summary>
        public int? FavouriteId { get; set; }

        /// <summary>
        /// Not read from or written to JSON, so it stays 0 unless code sets it.
        /// </summary>
        [JsonIgnore]
        public int ParentId { get; set; }
    }

    public class MainContact
    {
        public string Phone { get; set; }

        public string OtherPhone { get; set; }

        public string Fax { get; set; }

        public string Email { get; set; }

        public string WebUrl { get; set; }
    }

    public class DisplayAd
    {
        public string ThumbnailUrl { get; set; }

        public string ImageUrl { get; set; }
    }

    public class Spiel
    {
        public string Content { get; set; }

        /// <summary>
        /// Neither Locations nor LocalCategories is initialized, so both stay null unless they are
        /// set or present in the data.
        /// </summary>
        public List<Location> Locations { get; set; }

        public List<LocalCategory> LocalCategories { get; set; }
    }

    public class Location
    {
        public string Address { get; set; }

        public GeoLocation GeoLocation { get; set; }
    }

    public class GeoLocation
    {
        /// <summary>
        /// The lowercase property names lat and lon are used as given, so renaming them changes the
        /// default Newtonsoft keys.
        /// </summary>
        public double lat { get; set; }

        public double lon { get; set; }

        /// <summary>
        /// Leaves both coordinates at 0, so an instance can be created empty and then filled
        /// through its property setters.
        /// </summary>
        public GeoLocation()
        {

        }

        public GeoLocation(double lat, double lon)
        {
            this.lat = lat;
            this.lon = lon;
        }
    }
}
