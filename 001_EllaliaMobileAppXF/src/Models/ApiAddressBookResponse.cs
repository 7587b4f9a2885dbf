/*
 * Holds the address book entries returned as a Results array, which is null until it is set.
 */
namespace Ellalia.Mobile.AppXF.Models
{
    public class ApiAddressBookResponse
    {
        public AddressBook[] Results { get; set; }
    }
}
