/*
 * MvvmCross message with no payload; subscribers react to its arrival alone.
 */
using MvvmCross.Plugin.Messenger;

namespace Ellalia.Mobile.AppXF.Models
{
    public class ClearManualEntryMessage : MvxMessage
    {
        public ClearManualEntryMessage(object sender) : base(sender)
        {
        }
    }
}
