/*
 * Bundles the search parameters and the parent category handed to the subcategory list screen when
 * navigating to it.
 */
using Ellalia.Mobile.AppXF.Models;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class DirectoriesListParams
    {
        public DirectoryListParams DirectoryListParams { get; set; }
        public VELLELORCategory ParentCategory { get; set; }
    }
}
