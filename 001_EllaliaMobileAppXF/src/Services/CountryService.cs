/*
 * Serves the country list from the local table and refreshes it from the web only when the last
 * successful fetch is unknown or at least 23 hours old. A refresh replaces the whole table in one
 * transaction and then records the time. The other methods only read the table, and SearchCountry
 * is a plain value kept on this instance.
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
    /// <summary>
    /// Serves the country list from the local database, refreshing it from the web at most about
    /// once every 23 hours, and holds the country the directory searches in.
    /// </summary>
    public class CountryService : ICountryService
    {
        private IWebService WebService => Mvx.IoCProvider.Resolve<IWebService>();
        private IDatabaseService DatabaseService => Mvx.IoCProvider.Resolve<IDatabaseService>();

        public VELLELORCountry SearchCountry { get; set; }

        public async Task<List<VELLELORCountry>> GetCountries()
        {
            // DateTime.MinValue means no fetch has been recorded yet. For example, a fetch 22.5
            // hours ago gives 22.5, which is below 23, so the cached rows are returned without a
            // web call.
            var recreateCountriesTable = Settings.CountriesLastRequestDate == DateTime.MinValue ||
                                         (DateTime.Now - Settings.CountriesLastRequestDate).TotalHours >= 23;
            if (!recreateCountriesTable)
                return GetCountriesDB();

            var countries = (await WebService.GetCountries()).Content;
            // A null or empty reply leaves the old rows and the old date in place, so the next
            // call tries the web again.
            if (countries is { Count: > 0 })
            {
                DatabaseService.RunInTransaction(() =>
                {
                    DatabaseService.RecreateTable<VELLELORCountry>();
                    foreach (var country in countries) DatabaseService.Insert(country);
                });

                // BeginInvokeOnMainThread only queues the write, so the date may change after this
                // method returns, and a call in between can fetch again.
                MainThread.BeginInvokeOnMainThread(() => Settings.CountriesLastRequestDate = DateTime.Now);
            }

            return GetCountriesDB();
        }

        public List<VELLELORCountry> GetCountriesDB()
        {
            return DatabaseService.GetAll<VELLELORCountry>();
        }

        public VELLELORCountry GetCountryDB(int countryId)
        {
            return DatabaseService.GetFirstOrDefault<VELLELORCountry>(x => x.CountryId == countryId);
        }

        /// <summary>
        /// Gives the same result as GetCountryDB for the same id.
        /// </summary>
        public VELLELORCountry GetSearchCountryDB(int countryId)
        {
            return GetCountryDB(countryId);
        }
    }
}
