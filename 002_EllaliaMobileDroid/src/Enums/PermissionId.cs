/*
 * Names the distinct permission requests the Android app tracks.
 */
namespace Ellalia.Mobile.Droid.Enums
{
    public enum PermissionId
    {
        LocationPermission,
        ScanAndPayCamera,
        FriendsCamera,
        PushNotification
    }
}
