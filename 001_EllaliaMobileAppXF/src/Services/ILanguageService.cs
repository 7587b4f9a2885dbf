/*
 * Holds the current language and fetches the language list, with local lookups by id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Models;

namespace Ellalia.Mobile.AppXF.Services
{
    public interface ILanguageService
    {
        Language MyLanguage { get; set; }

        string TranslationAll { get; set; }

        Task<List<VELLELORLanguage>> GetLanguages();

        VELLELORLanguage GetLanguageDB(int languageId);

        List<VELLELORLanguage> GetLanguagesDB();
    }
}
