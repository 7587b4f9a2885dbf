namespace Ellalia.Mobile.Droid.Enums
{
    /// <summary>
    /// Country ids as the account reports them (the country's dialling code).
    /// </summary>
    public enum CountryIdEnum
    {
        AU = 61
    }
}
