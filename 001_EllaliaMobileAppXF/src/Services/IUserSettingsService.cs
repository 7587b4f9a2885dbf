/*
 * Reads and writes user settings by SettingsTypeEnum as string values, stored in the UserSetting
 * table, and exposes the language and distance type derived from them.
 */
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Models;

namespace Ellalia.Mobile.AppXF.Services
{
    public interface IUserSettingsService
    {
        bool EnglishThaiOverride { get; }

        Language UserLanguage { get; }

        VELLELORDistanceType UserDistanceType { get; }

        UserSetting GetSetting(SettingsTypeEnum settingsType);

        void SetSetting(SettingsTypeEnum settingsType, string value);
    }
}
