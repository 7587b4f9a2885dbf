/*
 * Reads the saved address book entries of one type and saves an entry, returning an AddressBook.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Models;

namespace Ellalia.Mobile.AppXF.Services
{
    public interface IAddressBookService
    {
        Task<List<AddressBook>> GetAddressBook(AddressBookTypes addressBookType);

        Task<AddressBook> SaveToAddressBook(AddressBook addressBook);
    }
}
