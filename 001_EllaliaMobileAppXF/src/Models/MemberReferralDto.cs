/*
 * Referral submission. MemberReferralDto joins the referring member, the prospect business, its
 * address and any number of named contacts. It also carries lead details, a numeric country code
 * and a LeadTypeEnum value. The lead conversation date travels as a plain string, so its format is
 * whatever the sender writes.
 */
using System.Collections.Generic;
using Ellalia.Mobile.AppXF.Enums;

namespace Ellalia.Mobile.AppXF.Models
{
    public class MemberReferralDto
    {
        public ReferrerDto Referrer { get; set; }

        public ProspectDto Prospect { get; set; }

        public ReferralAddressDto Address { get; set; }

        /// <summary>
        /// Declared as IEnumerable rather than a list, so any sequence fits; it stays null unless
        /// set.
        /// </summary>
        public IEnumerable<ReferralContactDto> Contacts { get; set; }

        public string LeadConversationDate { get; set; }

        public string LeadSource { get; set; }

        public string LeadStrength { get; set; }

        public int CountryCode { get; set; }

        public LeadTypeEnum LeadType { get; set; }
    }

    public class ProspectDto
    {
        public string LeadNote { get; set; }

        public string BusinessName { get; set; }

        public string OfficePhone { get; set; }

        public string Industry { get; set; }

        public string Mobile { get; set; }

        public string Fax { get; set; }

        public string Email { get; set; }
    }

    public class ReferralAddressDto
    {
        public string Street { get; set; }

        public string City { get; set; }

        public string PostCode { get; set; }

        public string Building { get; set; }

        public string Suburb { get; set; }
    }

    public class ReferralContactDto
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Position { get; set; }
    }

    /// <summary>
    /// The referring member's identity and contact details, reusing names found on Account such as
    /// AccountName and CardNumber.
    /// </summary>
    public class ReferrerDto
    {
        public string AccountName { get; set; }

        public string CardNumber { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string OfficePhone { get; set; }
    }
}
