/*
 * Member account read from JSON, plus JsonIgnore values computed on each read and never written
 * back. The feature flags look in Features for a matching name. MyCountry parses two characters of
 * AccountNumber and, if the result is positive, looks that country up through an ICountryService
 * resolved from MvvmCross on every call.
 */
using System.Collections.Generic;
using System.Linq;
using Ellalia.Mobile.AppXF.Services;
using MvvmCross;
using Newtonsoft.Json;

namespace Ellalia.Mobile.AppXF.Models
{
    public class Account
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string AccountName { get; set; }

        public string AccountNumber { get; set; }

        public decimal Balance { get; set; }

        public decimal? CreditLimit { get; set; }

        public string DisplayName { get; set; }

        public string Email { get; set; }

        public string CardNumber { get; set; }

        public string CardLine1 { get; set; }

        public string CardLine2 { get; set; }

        public bool ProcessSale { get; set; }

        public bool PayMember { get; set; }

        public decimal? SaleLimit { get; set; }

        public string CardStatus { get; set; }

        public string AccountStatus { get; set; }

        public string CurrencyTradeSymbol { get; set; }

        public string CurrencyCode { get; set; }

        /// <summary>
        /// Starts as an empty list, so the feature flags read false until data fills it.
        /// </summary>
        [JsonProperty("UserFeatures")]
        public IList<UserFeature> Features { get; set; } = new List<UserFeature>();

        [JsonIgnore]
        public int PersonId { get; set; }

        [JsonIgnore]
        public string SelectedLanguageCode { get; set; }

        [JsonIgnore]
        public VELLELORCountry MyCountry => GetVELLELORCountry();

        /// <summary>
        /// Depends only on Features, not on the ProcessSale property.
        /// </summary>
        [JsonIgnore]
        public bool IsProcessSaleEnabled => Features.Any() ? CheckIfFeatureEnabled(UserFeature.ProcessSale) : false;

        [JsonIgnore]
        public bool IsPayMemberEnabled => Features.Any() ? CheckIfFeatureEnabled(UserFeature.PayMember) : false;

        [JsonIgnore]
        public bool IsDashboardEnabled => Features.Any() ? CheckIfFeatureEnabled(UserFeature.Dashboard) : false;

        [JsonIgnore]
        public string CardName => !string.IsNullOrEmpty(CardLine2) ? CardLine2 : !string.IsNullOrEmpty(CardLine1) ? CardLine1 : FirstName + " " + (LastName ?? string.Empty);

        private VELLELORCountry GetVELLELORCountry()
        {
            var country = new VELLELORCountry();

            // PadRight(16) stops Substring(6, 2) from throwing on short numbers. "12345" gives
            // spaces at positions 6 and 7, which trim to empty, so the default country is kept.
            // "000000120000" gives "12", which looks up country 12. A null AccountNumber also
            // keeps the default.
            var accountCountryCode = AccountNumber?.PadRight(16).Substring(6, 2).Trim();
            if (!string.IsNullOrEmpty(accountCountryCode))
            {
                // A failed parse leaves countryId at 0, and "-1" parses but is not positive, so
                // both keep the empty default country.
                int.TryParse(accountCountryCode, out var countryId);
                if (countryId > 0)
                    country = Mvx.IoCProvider.Resolve<ICountryService>().GetCountryDB(countryId);
            }

            return country;
        }

        bool CheckIfFeatureEnabled(string featureName)
        {
            // String == is ordinal and case-sensitive, so a name that differs only in letter case
            // does not match.
            return Features.Any(x => x.Name == featureName);
        }
    }
}
