/*
 * Fetches categories by language and stores them locally. The two GetCategoriesDB overloads look
 * up local categories by parent id or by name text.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Models;

namespace Ellalia.Mobile.AppXF.Services
{
    public interface ICategoryService
    {
        Task<List<VELLELORCategory>> GetAllCategories(Language language);

        void UpdateCategoriesDB(List<VELLELORCategory> categories);

        List<VELLELORCategory> GetCategoriesDB(int parentCategoryId);

        List<VELLELORCategory> GetCategoriesDB(string search);

        VELLELORCategory GetCategoryDB(int categoryId);
    }
}
