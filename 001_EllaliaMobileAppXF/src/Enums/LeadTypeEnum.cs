namespace Ellalia.Mobile.AppXF.Enums
{
    /// <summary>
    /// Sent to the server as a number in MemberReferralDto.LeadType.
    /// </summary>
    public enum LeadTypeEnum
    {
        Lead = 0,
        Introduction = 1,
        Induction = 2
    }
}
