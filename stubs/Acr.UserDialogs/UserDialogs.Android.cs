// Stand-in for Acr.UserDialogs' Android start-up (not served here): dialogs are recorded, not drawn, so there is no activity to track.
namespace Acr.UserDialogs
{
    public static partial class UserDialogs
    {
        public static void Init(Android.App.Application application)
        {
        }
    }
}
