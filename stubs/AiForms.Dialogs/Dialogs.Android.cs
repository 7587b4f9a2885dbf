// Stand-in for AiForms.Dialogs' Android start-up (not served here): dialogs are recorded, not drawn, so no activity hosts them.
namespace AiForms.Dialogs
{
    public static class Dialogs
    {
        public static void Init(Android.App.Activity context)
        {
        }
    }
}
