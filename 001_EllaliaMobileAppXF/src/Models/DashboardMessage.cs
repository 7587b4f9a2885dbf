/*
 * MvvmCross message with no payload; only its type and sender reach subscribers.
 */
using MvvmCross.Plugin.Messenger;

namespace Ellalia.Mobile.AppXF.Models
{
    public class DashboardMessage : MvxMessage
    {
        public DashboardMessage(object sender) : base(sender)
        {
        }
    }
}
