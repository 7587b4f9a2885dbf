namespace Ellalia.Mobile.AppXF.Enums
{
    // The server's links, coded "Mobile." + the member name (see ToLinkType); None: no such entry.
    public enum MenuLinks
    {
        None,
        TradeRules,
        Tips,
        TipsinThai,
        AboutUs,
        Blog,
        Magazine,
        Privacy,
        MembersPlus,
        WhatsOn,
        TermsAndConditions,
        Travel,
        RealEstate,
        SeeHow,
        ReferBusiness
    }
}
