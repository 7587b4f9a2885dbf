/*
 * Stores per-user settings as UserSetting rows through the database service, keyed by account
 * number and setting type, and derives language and distance preferences from them. The account
 * number is the PersonId of UserService.AccountDetails, or 0 when no account is loaded, and that
 * choice changes which row GetSetting finds. SetSetting goes through GetSetting to decide between
 * update and insert. Both preference properties fall back to defaults when the value is missing or
 * an exception occurs.
 */
namespace Ellalia.Mobile.AppXF.Services
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using Ellalia.Mobile.AppXF.Enums;
    using Ellalia.Mobile.AppXF.Helpers;
    using Ellalia.Mobile.AppXF.Models;

    public class UserSettingsService : IUserSettingsService
    {
        private IDatabaseService DatabaseService { get => MvvmCross.Mvx.IoCProvider.Resolve<IDatabaseService>(); }
        private ILanguageService LanguageService { get => MvvmCross.Mvx.IoCProvider.Resolve<ILanguageService>(); }
        private IUserService UserService { get => MvvmCross.Mvx.IoCProvider.Resolve<IUserService>(); }

        public bool EnglishThaiOverride => true;

        private int UserId
        {
            get
            {
                //In some cases the login code seems to call settings before the userservice is populated
                return this.UserService.AccountDetails != null ? this.UserService.AccountDetails.PersonId : 0;
            }
        }

        public Language UserLanguage
        {
            get
            {
                try
                {
                    if (UserId != 0 && SettingExists(SettingsTypeEnum.AppLanguage))
                    {
                        // The setting holds the language code, as the settings screen saves it.
                        var code = GetSetting(SettingsTypeEnum.AppLanguage).Value;
                        // First throws when no language has the stored code, and the catch turns
                        // that into the default language.
                        var lang = LanguageService.GetLanguagesDB().First(l => l.Code == code);
                        return new Language(lang.Id, lang.Code, lang.Name);
                    }

                    return LanguageService.MyLanguage; //default
                }
                catch (Exception)
                {
                    return LanguageService.MyLanguage; //default
                }
            }
        }

        public VELLELORDistanceType UserDistanceType
        {
            get
            {
                try
                {
                    if (UserId != 0 && SettingExists(SettingsTypeEnum.DistanceType))
                    {
                        var intVal = 0;
                        // A value that fails to parse leaves 0, which is still passed to
                        // GetDistanceType.
                        int.TryParse(GetSetting(SettingsTypeEnum.DistanceType).Value, out intVal);
                        return ViewHelper.GetDistanceType(intVal);
                    }

                    return ViewHelper.GetDistanceType(1); //default
                }
                catch (Exception)
                {
                    return ViewHelper.GetDistanceType(1); //default
                }
            }
        }

        public UserSetting GetSetting(SettingsTypeEnum settingsType)
        {
            try
            {
                // With UserId 0 the last row of that type is taken, whatever its account;
                // otherwise the first row for this account and type is taken. Errors are logged
                // and give null.
                return UserId == 0 ? DatabaseService.GetLastOrDefault<UserSetting>(s => s.SettingType == (int)settingsType) : DatabaseService.GetFirstOrDefault<UserSetting>(s => s.AccountNumber == UserId && s.SettingType == (int)settingsType);
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
            }

            return null;
        }

        public void SetSetting(SettingsTypeEnum settingsType, string value)
        {
            // With UserId 0 the row found and updated can be one saved under any account number. A
            // new row takes the current UserId.
            var existingSetting = GetSetting(settingsType);

            if (existingSetting == null)
            {
                existingSetting = new UserSetting { AccountNumber = UserId, SettingType = (int)settingsType, Value = value };
                DatabaseService.Insert(existingSetting);
            }
            else
            {
                existingSetting.SettingType = (int)settingsType;
                existingSetting.Value = value;
                DatabaseService.Update(existingSetting);
            }
        }

        private bool SettingExists(SettingsTypeEnum settingsType)
        {
            // Each check runs the full query, so a property that checks and then reads queries the
            // database twice.
            var setting = GetSetting(settingsType);
            return setting != null;
        }
    }
}
