/*
 * MvvmCross messenger message that carries the sender's chosen AddressBook, set once in the
 * constructor and read-only outside the class.
 */
using MvvmCross.Plugin.Messenger;

namespace Ellalia.Mobile.AppXF.Models
{
    public class AddressBookMessage : MvxMessage
    {
        public AddressBookMessage(object sender, AddressBook addressBook) : base(sender)
        {
            SelectedAddressBook = addressBook;
        }
        public AddressBook SelectedAddressBook { get; private set; }
    }
}
