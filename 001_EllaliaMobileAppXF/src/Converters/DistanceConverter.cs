using System;
using System.Globalization;
using Ellalia.Mobile.AppXF.Helpers;
using Xamarin.Forms;

namespace Ellalia.Mobile.AppXF.Converters
{
    /// <summary>
    /// Shows a distance in kilometres, a number or the text a listing keeps, in the units the
    /// member chose in the settings; no distance shows nothing.
    /// </summary>
    public class DistanceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value switch
            {
                double distance => distance.FormatDistance(),
                string text when double.TryParse(text, out var distance) => distance.FormatDistance(),
                _ => string.Empty
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
