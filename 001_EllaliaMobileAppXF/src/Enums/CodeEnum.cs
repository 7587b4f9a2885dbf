namespace Ellalia.Mobile.AppXF.Enums
{
    /// <summary>
    /// Side menu entries. The names are used as text (ToStringValue), so they keep their case.
    /// </summary>
    public enum CodeEnum
    {
        showAccount,
        myStatement,
        showFavourites,
        directory,
        wallet,
        search,
        marketplace,
        showMembersPLUS,
        bRewards,
        showEducation,
        blank,
        referABusiness,
        showOffices,
        showSettings,
        showAbout,
        logout
    }
}
