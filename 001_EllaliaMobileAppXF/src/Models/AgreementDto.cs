/*
 * Agreement text, with flags for whether the user is the account signee, whether the user has
 * signed and whether the account signee has signed.
 */
namespace Ellalia.Mobile.AppXF.Models
{
    public class AgreementDto
    {
        public string Content { get; set; }

        public bool IsAccountSignee { get; set; }

        public bool HasSigned { get; set; }

        public bool HasAccountSigneeSigned { get; set; }
    }
}
