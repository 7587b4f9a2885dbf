namespace Ellalia.Mobile.AppXF.Enums
{
    /// <summary>
    /// Country ids as stored in VELLELORCountry.CountryId.
    /// </summary>
    public enum CountryEnums
    {
        Australia = 61,
        NewZealand = 64,
        SouthAfrica = 27,
        Thailand = 66,
        Cyprus = 57,
        UnitedArabEmirates = 97,
        UnitedKingdom = 44
    }
}
