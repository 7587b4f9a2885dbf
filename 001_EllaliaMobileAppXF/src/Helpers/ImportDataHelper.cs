/*
 * Seeds the local database with fixed reference data. ImportInitialData first recreates the
 * country, language, user-setting and category tables through the database service. It then
 * inserts seven countries and five languages built by small factory methods. Every insert runs in
 * its own try block, so one failed row is logged and the rest still go in. The user-setting and
 * category tables are recreated here but get no rows.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.Services;
using MvvmCross;

namespace Ellalia.Mobile.AppXF.Helpers
{
    public static class ImportDataHelper
    {
        /// <summary>
        /// Resolved once, when the class is first used, so the IDatabaseService registration must
        /// exist before any call into this helper; a later re-registration is not picked up.
        /// </summary>
        private static readonly IDatabaseService DatabaseService = Mvx.IoCProvider.Resolve<IDatabaseService>();

        private static VELLELORLanguage GetVELLELORLanguage(int id, string code, string name)
        {
            return new VELLELORLanguage
            {
                Id = id,
                Code = code,
                Name = name
            };
        }

        private static void InsertInitialLanguageRecord()
        {
            // Ids are given explicitly and are not in list order; rows are inserted in list order,
            // not id order.
            var languages = new List<VELLELORLanguage>
            {
                GetVELLELORLanguage(1, "en-AU", "English (Australia)"),
                GetVELLELORLanguage(2, "th-TH", "ภาษาไทย (ประเทศไทย)"),
                GetVELLELORLanguage(7, "en-GB", "English (United Kingdom)"),
                GetVELLELORLanguage(5, "en-NZ", "English (New Zealand)"),
                GetVELLELORLanguage(6, "en-ZA", "English (South Africa)")
            };

            foreach (var language in languages)
            {
                try
                {
                    DatabaseService.Insert(language);
                }
                catch (System.Exception exc)
                {
                    Debug.WriteLine($"InsertInitialLanguageRecord exception: {exc.Message}");
                }
            }
        }

        //"Australia", "New Zealand", "South Africa", "Thailand", "Cyprus", "United Arab Emirates", "UK"
        private static VELLELORCountry GetVELLELORCountry(int countryId, int saleLimit, string countryName, string defaultDateFormat = "dd MMM yyyy", string defaultTimeFormat = "hh:mm:ss a")
        {
            // Every country gets the same featured fee; only the id, name, sale limit and the two
            // formats vary between calls.
            var featuredOfferFee = System.Convert.ToDecimal("5.9500");
            return new VELLELORCountry
            {
                CountryId = countryId,
                Name = countryName,
                SaleLimit = saleLimit,
                FeaturedFee = featuredOfferFee,
                DefaultDateFormat = defaultDateFormat,
                DefaultTimeFormat = defaultTimeFormat
            };
        }

        private static void InsertInitialCountryRecord()
        {
            // Country ids come from the CountryEnums values, the same enum that FlagHelper
            // switches on; Cyprus is given a sale limit of 0.
            var countries = new List<VELLELORCountry>
            {
                GetVELLELORCountry((int)CountryEnums.Australia, 10000, "Australia"),
                GetVELLELORCountry((int)CountryEnums.NewZealand, 5001, "New Zealand"),
                GetVELLELORCountry((int)CountryEnums.SouthAfrica, 120000, "South Africa"),
                GetVELLELORCountry((int)CountryEnums.Thailand, 50000, "Thailand"),
                GetVELLELORCountry((int)CountryEnums.Cyprus, 0, "Cyprus", defaultTimeFormat: "hh:mm:ss a"),
                GetVELLELORCountry((int)CountryEnums.UnitedArabEmirates, 25000, "United Arab Emirates"),
                GetVELLELORCountry((int)CountryEnums.UnitedKingdom, 9500, "United Kingdom")
            };

            foreach (var country in countries)
            {
                try
                {
                    // A throwing insert is only written to debug output and the caller is not
                    // told, so the seed can end up partial.
                    DatabaseService.Insert(country);
                }
                catch (System.Exception exc)
                {
                    Debug.WriteLine($"InsertInitialCountryRecord exception: {exc.Message}");
                }
            }
        }

        private static void DropTables()
        {
            DatabaseService.RecreateTable<VELLELORCountry>();
            DatabaseService.RecreateTable<VELLELORLanguage>();
            DatabaseService.RecreateTable<UserSetting>();
            DatabaseService.RecreateTable<VELLELORCategory>();
        }

        /// <summary>
        /// Tables are recreated before any insert, then countries go in before languages; each call
        /// repeats the whole sequence.
        /// </summary>
        public static void ImportInitialData()
        {
            DropTables();
            InsertInitialCountryRecord();
            InsertInitialLanguageRecord();
        }
    }
}
