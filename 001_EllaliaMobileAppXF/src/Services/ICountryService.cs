/*
 * Gives countries, with a time-limited web refresh in the implementation, plus local lookups by id
 * and the directory's search country.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Models;

namespace Ellalia.Mobile.AppXF.Services
{
    public interface ICountryService
    {
        /// <summary>
        /// The country the directory searches in.
        /// </summary>
        VELLELORCountry SearchCountry { get; set; }

        Task<List<VELLELORCountry>> GetCountries();

        List<VELLELORCountry> GetCountriesDB();

        VELLELORCountry GetCountryDB(int countryId);

        /// <summary>
        /// The implementation returns the same row as GetCountryDB.
        /// </summary>
        VELLELORCountry GetSearchCountryDB(int countryId);
    }
}
