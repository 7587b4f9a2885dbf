namespace Ellalia.Mobile.AppXF.Services
{
    /// <summary>
    /// Location availability as the location service reports it.
    /// </summary>
    public enum GPSPermissionEnums
    {
        Unknown,
        Denied,
        Accepted,
        Declined
    }
}
