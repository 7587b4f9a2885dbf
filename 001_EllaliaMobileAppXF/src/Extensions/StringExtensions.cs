using System;
using System.Collections.Generic;
using System.Globalization;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Resources;

namespace Ellalia.Mobile.AppXF.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Reads an amount typed in the app's language, e.g. "1,234.5" in English; null when it is
        /// not a number.
        /// </summary>
        public static decimal? DecimalParseResourceCulture(this string value)
        {
            var culture = AppResource.Culture ?? CultureInfo.CurrentCulture;
            return decimal.TryParse(value, NumberStyles.Number, culture, out var amount) ? amount : (decimal?)null;
        }

        /// <summary>
        /// Cuts the text into pieces of the given length, e.g. "1234567890" by 4 gives "1234",
        /// "5678" and "90".
        /// </summary>
        public static IEnumerable<string> SplitGroupsOf(this string text, int size)
        {
            for (var i = 0; i < text.Length; i += size)
                yield return text.Substring(i, Math.Min(size, text.Length - i));
        }

        /// <summary>
        /// Maps a server link code, "Mobile." followed by the MenuLinks name (e.g.
        /// "Mobile.TradeRules"), to its menu entry; an unknown code gives None.
        /// </summary>
        public static MenuLinks ToLinkType(this string code)
        {
            var name = code?.StartsWith("Mobile.") == true ? code.Substring("Mobile.".Length) : code;
            return Enum.TryParse(name, true, out MenuLinks link) && Enum.IsDefined(typeof(MenuLinks), link) ? link : MenuLinks.None;
        }
    }
}
