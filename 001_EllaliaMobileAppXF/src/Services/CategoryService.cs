/*
 * Fetches the directory categories for one language from the web and replaces the local table with
 * them in one transaction. All later lookups then read that table: children of a parent, a name
 * search, or one category by id. The local reads only see categories after UpdateCategoriesDB has
 * stored a fetched list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Models;
using MvvmCross;

namespace Ellalia.Mobile.AppXF.Services
{
    /// <summary>
    /// The directory categories: fetched per language from the web and kept in the local database.
    /// </summary>
    public class CategoryService : ICategoryService
    {
        private IWebService WebService => Mvx.IoCProvider.Resolve<IWebService>();
        private IDatabaseService DatabaseService => Mvx.IoCProvider.Resolve<IDatabaseService>();

        public async Task<List<VELLELORCategory>> GetAllCategories(Language language)
        {
            // A reply with no content gives an empty list, so callers never receive null.
            return (await WebService.GetAllCategories(language)).Content ?? new List<VELLELORCategory>();
        }

        public void UpdateCategoriesDB(List<VELLELORCategory> categories)
        {
            // The drop, create and inserts run in one SQLite transaction, so a failure part way
            // rolls back to the old rows instead of leaving a half-filled table. A null list
            // throws inside the loop and takes that rollback path.
            DatabaseService.RunInTransaction(() =>
            {
                DatabaseService.RecreateTable<VELLELORCategory>();
                foreach (var category in categories) DatabaseService.Insert(category);
            });
        }

        public List<VELLELORCategory> GetCategoriesDB(int parentCategoryId)
        {
            // Every row is read and then filtered in memory. Rows are ordered by SortOrder, and
            // rows with equal SortOrder are ordered by name.
            return DatabaseService.GetAll<VELLELORCategory>().Where(x => x.ParentCategoryId == parentCategoryId)
                .OrderBy(x => x.SortOrder).ThenBy(x => x.DisplayName).ToList();
        }

        /// <summary>
        /// Every category whose name contains the text, case-insensitively; an empty text gives all.
        /// </summary>
        public List<VELLELORCategory> GetCategoriesDB(string search)
        {
            // A null or blank search becomes "", and Contains("") is true for every name, so all
            // categories come back. For example, " Food " becomes "food" and matches "Seafood".
            search = search?.Trim().ToLower() ?? string.Empty;
            return DatabaseService.GetAll<VELLELORCategory>().Where(x => (x.DisplayName ?? string.Empty).ToLower().Contains(search))
                .OrderBy(x => x.DisplayName).ToList();
        }

        public VELLELORCategory GetCategoryDB(int categoryId)
        {
            // Returns null when no row has that id.
            return DatabaseService.GetFirstOrDefault<VELLELORCategory>(x => x.CategoryId == categoryId);
        }
    }
}
