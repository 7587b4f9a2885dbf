/*
 * MvvmCross messenger message that tells subscribers whether the auth token has expired, using a
 * flag fixed at construction.
 */
using MvvmCross.Plugin.Messenger;

namespace Ellalia.Mobile.AppXF.Models
{
    public class AuthTokenExpiredMessage : MvxMessage
    {
        public bool IsExpired { get; private set; }

        public AuthTokenExpiredMessage(object sender, bool isExpired)
            : base(sender)
        {
            IsExpired = isExpired;
        }
    }
}
