/*
 * MvvmCross message that carries a list-dialog selection typed as object, so subscribers cast it
 * to the type they expect; subclasses can replace it through the protected setter.
 */
using MvvmCross.Plugin.Messenger;

namespace Ellalia.Mobile.AppXF.Models
{
    public class ListviewDialogSelectedMessage : MvxMessage
    {
        public ListviewDialogSelectedMessage(object sender, object selection) : base(sender)
        {
            ListviewDialogSelection = selection;
        }

        public object ListviewDialogSelection { get; protected set; }
    }
}
