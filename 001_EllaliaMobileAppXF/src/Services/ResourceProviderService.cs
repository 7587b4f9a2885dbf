/*
 * Chooses the app's culture and applies it to the language service and the localisation resources.
 * SetAppLanguage uses the device culture on first run or when no language setting is saved, and
 * otherwise the saved code, falling back to "en" if that code cannot be parsed. It then sets
 * thread defaults to the invariant culture and switches the multilingual plugin and AppResource to
 * the matching neutral culture. CleanCurrencyString trims user input to two decimals using the
 * separators of the chosen Culture, so SetAppLanguage must run first.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Acr.UserDialogs;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.Resources;
using MvvmCross;
using Plugin.Multilingual;

namespace Ellalia.Mobile.AppXF.Services
{
    public class ResourceProviderService : IResourceProviderService
    {
        public Language DefaultLanguage { get; set; }
        public CultureInfo Culture { get; private set; }

        /// <summary>
        /// Both dependencies are resolved once, when the service is built.
        /// </summary>
        private ILanguageService LanguageService = Mvx.IoCProvider.Resolve<ILanguageService>();
        private IUserSettingsService UserSettingsService = Mvx.IoCProvider.Resolve<IUserSettingsService>();

        public ResourceProviderService()
        {
        }

        public void SetAppLanguage()
        {
            var userSettingsAppLanguage = UserSettingsService.GetSetting(SettingsTypeEnum.AppLanguage);
            var userSettingMyBCLanguage = UserSettingsService.GetSetting(SettingsTypeEnum.MyBCLanguage);
            string languageCode = null;

            // A never-set LastLoginDate counts as first run, so the device culture is used.
            if (Settings.LastLoginDate == DateTime.MinValue || (userSettingsAppLanguage == null && userSettingMyBCLanguage == null))
            {
                Culture = Mvx.IoCProvider.Resolve<IDeviceLocale>().GetCurrentCultureInfo();
            }
            else
            {
                try
                {
                    // The app language setting wins over the MyBC language setting.
                    var value = userSettingsAppLanguage?.Value ?? userSettingMyBCLanguage?.Value;
                    // Only the part before the dash builds the culture: "th-TH" gives
                    // CultureInfo("th"), while languageCode keeps "th-TH".
                    var cultureCode = value.Split('-')[0];
                    Culture = new CultureInfo(cultureCode);
                    languageCode = value;
                }
                catch (Exception e)
                {
                    Debug.WriteLine(e.Message);
                    // Any failure here, including both setting values being null, falls back to
                    // English.
                    Culture = new CultureInfo("en");
                }
            }

            // English, which the lookups fall back to.
            DefaultLanguage = new Language("en");

            // The language keeps the saved code whole ("th-TH"), as the device path gives it, for
            // the code that compares it.
            LanguageService.MyLanguage = new Language(languageCode ?? Culture.Name);

            // New threads default to the invariant culture; the chosen culture only flows through
            // Culture and the resource settings below.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
            var mainLanguageIsoName = Culture.TwoLetterISOLanguageName;


            // First throws if no neutral culture in the plugin's list has the same two-letter
            // name.
            var languageCultureInfo = CrossMultilingual.Current
                .NeutralCultureInfoList.ToList()
                .First(element => element.TwoLetterISOLanguageName.ToLower() == mainLanguageIsoName);


            CrossMultilingual.Current.CurrentCultureInfo = languageCultureInfo;

            AppResource.Culture = languageCultureInfo;

        }

        public string CleanCurrencyString(string value)
        {
            // Example with "." as decimal and "," as group separator: "$1,234.567" splits into
            // "$1,234" and "567", is rebuilt as "$1,234.56", and the regex then drops "$" to give
            // "1,234.56".
            var decSep = Culture.NumberFormat.NumberDecimalSeparator;
            var hasDecimal = value.Contains(decSep);
            // Only the first character of the decimal separator is used for splitting.
            var split = value.Split(decSep[0]);

            var firstPart = split[0];
            var lastPart = split.Length > 1
                ? split[1].Length >= 2 ? split[1].Substring(0, 2) : split[1]
                : string.Empty;

            // Input that ends with the separator, such as "12.", keeps it: "12.".
            var result = firstPart + (hasDecimal ? decSep + lastPart : string.Empty);

            return Regex.Replace(result, $"[^\\d{Culture.NumberFormat.NumberDecimalSeparator}{Culture.NumberFormat.NumberGroupSeparator}]", string.Empty);
        }
    }
}
