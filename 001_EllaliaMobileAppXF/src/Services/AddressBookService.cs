/*
 * Passes address-book reads and saves through to the web service from the MvvmCross container. It
 * unwraps each reply and returns only its Content, so callers never handle the ApiResponseMessage
 * wrapper.
 */
using MvvmCross;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ellalia.Mobile.AppXF.Services
{
    public class AddressBookService : IAddressBookService
    {
        /// <summary>
        /// Resolved from the IoC container on every access instead of being held in a field.
        /// </summary>
        private IWebService WebService => Mvx.IoCProvider.Resolve<IWebService>();

        public async Task<List<AddressBook>> GetAddressBook(AddressBookTypes addressBookType)
        {
            ApiResponseMessage<List<AddressBook>> response = await WebService.GetAddressBook(addressBookType);

            return response.Content;
        }

        public async Task<AddressBook> SaveToAddressBook(AddressBook addressBook)
        {
            ApiResponseMessage<AddressBook> response = await WebService.SaveToAddressBook(addressBook);

            return response.Content;
        }
    }
}
