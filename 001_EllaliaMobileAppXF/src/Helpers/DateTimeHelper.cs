using System;
using System.Globalization;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.Services;
using MvvmCross;

namespace Ellalia.Mobile.AppXF.Helpers
{
    public static class DateTimeHelper
    {
        /// <summary>
        /// The date and time in the formats of the member's country (e.g. "dd MMM yyyy" and
        /// "hh:mm:ss a", where "a" is the AM/PM mark) and the app's language.
        /// </summary>
        public static string LocalizedDateTime(this DateTime dateTime)
        {
            var country = Mvx.IoCProvider.Resolve<IUserService>().AccountDetails?.MyCountry;
            var format = (country?.DefaultDateFormat ?? "dd MMM yyyy") + " " + (country?.DefaultTimeFormat ?? "hh:mm:ss a");
            return dateTime.ToString(format.Replace("a", "tt"), AppResource.Culture ?? CultureInfo.CurrentCulture);
        }
    }
}
