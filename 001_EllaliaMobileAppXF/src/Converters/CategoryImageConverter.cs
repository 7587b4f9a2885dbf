using System;
using System.Globalization;
using Ellalia.Mobile.AppXF.OtherResources;
using Xamarin.Forms;

namespace Ellalia.Mobile.AppXF.Converters
{
    /// <summary>
    /// Picks the image for a directory category from its ImageUrl (an icon file name, an image
    /// address or a name). As a value converter it turns VELLELORCategory.ImageUrl into a tile
    /// image; ConverterParameter "header" asks for the header image.
    /// </summary>
    public class CategoryImageConverter : IValueConverter
    {
        public string GetCategoryHeaderImage(string imageUrl)
            => GetCategoryImage(imageUrl, true);

        /// <summary>
        /// A blank value (a free-text search) gives the search icon for the header and the shop
        /// icon for a tile; a file name or address is used as it is; a bare name is matched to
        /// the Images entry it names.
        /// </summary>
        public string GetCategoryImage(string imageUrl, bool isHeader)
        {
            if (string.IsNullOrWhiteSpace(imageUrl))
                return isHeader ? Images.search : Images.shop;

            if (imageUrl.Contains(".") || imageUrl.Contains("/"))
                return imageUrl;

            var name = imageUrl.ToLowerInvariant();
            if (name.Contains("travel"))
                return Images.travel;
            if (name.Contains("shop"))
                return Images.shop;
            if (name.Contains("business"))
                return Images.business;
            if (name.Contains("educat"))
                return Images.mortarboard;
            if (name.Contains("voucher"))
                return Images.voucher;
            return isHeader ? Images.search : Images.shop;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => GetCategoryImage(value as string, "header".Equals(parameter as string));

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
