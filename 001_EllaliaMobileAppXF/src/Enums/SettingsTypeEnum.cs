namespace Ellalia.Mobile.AppXF.Enums
{
    /// <summary>
    /// Stored as a number in UserSetting.SettingType, so the values must not change.
    /// </summary>
    public enum SettingsTypeEnum
    {
        DistanceType = 1,
        AppLanguage = 2,
        MyBCLanguage = 3
    }
}
