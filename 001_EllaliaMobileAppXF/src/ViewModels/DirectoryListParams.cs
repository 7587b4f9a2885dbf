/*
 * Carries one directory search between screens: the main category screen fills it, and the listing
 * screen reads it to choose a favourites, place or location query.
 */
using Ellalia.Mobile.AppXF.Enums;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class DirectoryListParams
    {
        public string BannerImageName { get; set; }

        public string SearchWhereText { get; set; }

        public string SearchWhatText { get; set; }

        public string SearchDisplayText { get; set; }

        public bool ShowFavourites { get; set; }

        public int CategoryId { get; set; }

        public string CountryName { get; set; }

        public MapPinTypes MapPinTypes { get; set; }
    }
}
