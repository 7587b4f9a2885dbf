/*
 * Supplies the language list, read from the local database while the last web request is under 23
 * hours old and fetched again otherwise. A fetch records the request time in Settings on the main
 * thread and rebuilds the database table inside a transaction. MyLanguage and TranslationAll are
 * plain shared state; ResourceProviderService sets MyLanguage when the app language is chosen.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Models;
using MvvmCross;
using Xamarin.Essentials;

namespace Ellalia.Mobile.AppXF.Services
{
    public class LanguageService : ILanguageService
    {
        private IWebService WebService => Mvx.IoCProvider.Resolve<IWebService>();
        private IDatabaseService DatabaseService => Mvx.IoCProvider.Resolve<IDatabaseService>();

        public Language MyLanguage { get; set; }

        public string TranslationAll { get; set; }

        public async Task<List<VELLELORLanguage>> GetLanguages()
        {
            // Example: a last request at 10:00 yesterday gives 23.5 hours at 09:30 today, so the
            // list is fetched again; at 08:00 it is 22 hours and the cache is used.
            var recreateLanguagesTable = Settings.LanguagesLastRequestDate == DateTime.MinValue ||
                                         (DateTime.Now - Settings.LanguagesLastRequestDate).TotalHours >= 23;

            List<VELLELORLanguage> languages;

            if (recreateLanguagesTable)
            {
                languages = await RequestAllLanguages();
            }
            else
            {
                //Get from DB
                languages = DatabaseService.GetAll<VELLELORLanguage>();
                // An empty cached table falls back to a fresh web request.
                if(languages?.Count == 0) languages = await RequestAllLanguages();
            }

            return languages;
        }

        private async Task<List<VELLELORLanguage>> RequestAllLanguages()
        {
            var languagesResponse = await WebService.GetLanguages();
            List<VELLELORLanguage> languages = languagesResponse.Content;

            // The timestamp is posted to the main thread, so it may be saved after this method has
            // already returned; it is stored to whole seconds.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                var dtTime = DateTime.Now.ToLocalTime();
                var timeOfDay = dtTime.TimeOfDay;
                Settings.LanguagesLastRequestDate = new DateTime(dtTime.Year, dtTime.Month, dtTime.Day,
                    timeOfDay.Hours, timeOfDay.Minutes, timeOfDay.Seconds);
            });

            // The table is only replaced when the response has rows, so an empty or null response
            // leaves the earlier cached languages in place.
            UpdateLanguages(languages);

            return languages;
        }

        private void UpdateLanguages(List<VELLELORLanguage> languages)
        {
            if (languages is { Count: > 0 })
            {
                // Dropping and refilling run as one transaction, so the table is rebuilt as a
                // single unit.
                DatabaseService.RunInTransaction(() =>
                {
                    DatabaseService.RecreateTable<VELLELORLanguage>();
                    foreach (var eachLanguage in languages) 
                    {
                        // The Thai entry's display name is replaced with a fixed native-script
                        // name before it is stored.
                        if(eachLanguage.Code == "th-TH")
                            eachLanguage.Name = "ภาษาไทย (ประเทศไทย)";

                        DatabaseService.Insert(eachLanguage);
                    }
                });
            }
        }

        public VELLELORLanguage GetLanguageDB(int languageId)
        {
            return DatabaseService.GetFirstOrDefault<VELLELORLanguage>(x => x.Id == languageId);
        }

        public int GetLanguageCountDB()
        {
            return DatabaseService.Count<VELLELORLanguage>();
        }

        public List<VELLELORLanguage> GetLanguagesDB()
        {
            return DatabaseService.GetAll<VELLELORLanguage>();
        }

    }
}
