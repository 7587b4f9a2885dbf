/*
 * sqlite-net country row keyed by CountryId. The key is not auto-incremented, so the id must be
 * supplied. Account.MyCountry falls back to a new instance with CountryId 0.
 */
using SQLite;

namespace Ellalia.Mobile.AppXF.Models
{
    public class VELLELORCountry
    {
        [PrimaryKey]
        public int CountryId { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public decimal? SaleLimit { get; set; }

        public decimal? FeaturedFee { get; set; }

        public string DefaultDateFormat { get; set; }

        public string DefaultTimeFormat { get; set; }
    }
}
