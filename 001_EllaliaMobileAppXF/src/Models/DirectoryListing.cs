using System.Collections.Generic;

namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// A directory entry flattened for the screens. Built by the app, never deserialized.
    /// </summary>
    public class DirectoryListing
    {
        /// <summary>
        /// The favourite record id for favourites, 0 for search results.
        /// </summary>
        public int Id { get; set; }

        public string ReferenceId { get; set; }

        /// <summary>
        /// "RefineSearch" marks the placeholder row put first in very long results.
        /// </summary>
        public string AccountNumber { get; set; }

        public string AccountName { get; set; }

        public string DisplayName => AccountName;

        public string Address { get; set; }

        public string ContactName { get; set; }

        public string Phone { get; set; }

        public string OtherPhone { get; set; }

        public string Fax { get; set; }

        public string Email { get; set; }

        public string WebUrl { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Kilometres as text, or empty when unknown.
        /// </summary>
        public string Distance { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string DisplayAdImage { get; set; }

        public string DisplayAdThumbnail { get; set; }

        public int? FavouriteId { get; set; }

        public bool IsFavourite { get; set; }

        public List<LocalCategory> Categories { get; set; }

        public VELLELORDistanceType DistanceType { get; set; }

        public Category Category { get; set; }
    }
}
