using System;

namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// A platform locale string split into its parts, e.g. "gsw-CH" or "gsw_CH" gives "gsw" and
    /// "CH"; "en" gives "en" and "".
    /// </summary>
    public class PlatformCulture
    {
        public PlatformCulture(string platformCultureString)
        {
            if (string.IsNullOrWhiteSpace(platformCultureString))
                throw new ArgumentException("A culture string is required.", nameof(platformCultureString));

            var parts = platformCultureString.Replace('_', '-').Split(new[] { '-' }, 2);
            LanguageCode = parts[0];
            LocaleCode = parts.Length > 1 ? parts[1] : string.Empty;
        }

        public string LanguageCode { get; }

        public string LocaleCode { get; }
    }
}
