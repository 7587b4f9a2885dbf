namespace Ellalia.Mobile.AppXF.Enums
{
    /// <summary>
    /// The server's address book type ids, compared with AddressBook.AddressBookTypeId.
    /// </summary>
    public enum AddressBookTypes
    {
        Merchants = 1,
        Customers = 2
    }
}
