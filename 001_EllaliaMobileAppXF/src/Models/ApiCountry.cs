/*
 * Country settings: a numeric Code, an optional sale limit and featured fee, link strings, date
 * and time format strings, and a nested CountryDto. VELLELORCountry uses the same names for the
 * limit, fee and format fields.
 */
namespace Ellalia.Mobile.AppXF.Models
{
    public class ApiCountry
    {
        public decimal? SaleLimit { get; set; }

        public decimal? FeaturedFee { get; set; }

        public int Code { get; set; }

        public string RealEstateUrl { get; set; }

        public string TravelUrl { get; set; }

        public string SeeHowUrl { get; set; }

        public string DefaultDateFormat { get; set; }

        public string DefaultTimeFormat { get; set; }

        public CountryDto Country { get; set; }
    }
}
