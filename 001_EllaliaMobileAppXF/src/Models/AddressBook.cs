namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// A saved payee or customer. AddressBookTypeId holds an AddressBookTypes value.
    /// </summary>
    public class AddressBook
    {
        public int Id { get; set; }

        public string AccountOrCardNumber { get; set; }

        public string MemberName { get; set; }

        public int AddressBookTypeId { get; set; }
    }
}
