using System;
using System.Globalization;

namespace Ellalia.Mobile.AppXF.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The date as the database writes it, e.g. "2024-03-01", or "2024-03-01 14:05:00" with
        /// the time.
        /// </summary>
        public static string ToDatabaseString(this DateTime date, bool includeTime)
        {
            return date.ToString(includeTime ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }
}
