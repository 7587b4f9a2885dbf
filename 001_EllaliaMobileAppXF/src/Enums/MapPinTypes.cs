/*
 * What a MapPin stands for, kept in MapPin.PinType; the default is Directory.
 */
namespace Ellalia.Mobile.AppXF.Enums
{
    public enum MapPinTypes
    {
        Directory,
        Listing,
        Voucher
    }
}
