/*
 * Stores timestamps and a token expiry value in the platform key-value store through the Settings
 * plugin. Each property reads and writes one fixed key, so changing a key string leaves values
 * already saved under the old key unread. The DateTime getters return DateTime.MinValue when
 * nothing was stored, which callers can treat as never requested.
 */
using System;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace Ellalia.Mobile.AppXF.Helpers
{
    public static class Settings
    {
        /// <summary>
        /// Looked up on every access rather than cached.
        /// </summary>
        private static ISettings AppSettings => CrossSettings.Current;

        /// <summary>
        /// Key names in the store differ from the property names; for example,
        /// InvoicesLastRequestDate uses LastDateRequestedInvoices.
        /// </summary>
        private const string LastDateRequestedOffices = "LastDateRequestedOffices";
        private const string LastDateRequestedCountries = "LastDateRequestedCountries";
        private const string LastDateRequestedLanguages = "LastDateRequestedLanguages";
        private const string LastDateRequestedInvoices = "LastDateRequestedInvoices";
        private const string LastLogin = "LastLogin";
        private const string LastAuthTokenRequest = "LastAuthTokenRequest";
        private const string DatabaseImport = "DatabaseImport";

        private const string AccessTokenExpiryConst = "AccessTokenExpiry";

        public static DateTime InvoicesLastRequestDate
        {
            get => AppSettings.GetValueOrDefault(LastDateRequestedInvoices, DateTime.MinValue);
            // Values are converted to local time before saving: a UTC or Unspecified input is
            // shifted by the device offset, while a Local one is stored unchanged. The other date
            // setters follow the same rule.
            set => AppSettings.AddOrUpdateValue(LastDateRequestedInvoices, value.ToLocalTime());
        }

        public static DateTime OfficesLastRequestDate
        {
            get => AppSettings.GetValueOrDefault(LastDateRequestedOffices, DateTime.MinValue);
            set => AppSettings.AddOrUpdateValue(LastDateRequestedOffices, value.ToLocalTime());
        }

        public static DateTime CountriesLastRequestDate
        {
            get => AppSettings.GetValueOrDefault(LastDateRequestedCountries, DateTime.MinValue);
            set => AppSettings.AddOrUpdateValue(LastDateRequestedCountries, value.ToLocalTime());
        }

        public static DateTime LanguagesLastRequestDate
        {
            get => AppSettings.GetValueOrDefault(LastDateRequestedLanguages, DateTime.MinValue);
            set => AppSettings.AddOrUpdateValue(LastDateRequestedLanguages, value.ToLocalTime());
        }

        public static DateTime DatabaseImportDate
        {
            get => AppSettings.GetValueOrDefault(DatabaseImport, DateTime.MinValue);
            set => AppSettings.AddOrUpdateValue(DatabaseImport, value.ToLocalTime());
        }

        public static DateTime LastLoginDate
        {
            get => AppSettings.GetValueOrDefault(LastLogin, DateTime.MinValue);
            set => AppSettings.AddOrUpdateValue(LastLogin, value.ToLocalTime());
        }

        public static DateTime LastAuthTokenRequestDate
        {
            get => AppSettings.GetValueOrDefault(LastAuthTokenRequest, DateTime.MinValue);
            set => AppSettings.AddOrUpdateValue(LastAuthTokenRequest, value.ToLocalTime());
        }

        public static int AccessTokenExpiry
        {
            // Stored as a plain integer with no time conversion, defaulting to 0 when unset.
            get => AppSettings.GetValueOrDefault(AccessTokenExpiryConst, 0);
            set => AppSettings.AddOrUpdateValue(AccessTokenExpiryConst, value);
        }
    }
}
