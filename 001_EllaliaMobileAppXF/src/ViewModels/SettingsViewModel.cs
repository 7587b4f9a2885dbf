/*
 * Holds the settings screen state for distance unit and app language. Initialize fills both option
 * lists and picks the current selections from stored user settings before handing back the base
 * task. The view reports picker positions through SelectedDistanceTypeChanged and
 * SelectedLanguageChanged. Assigning a distance type stores it at once. A new language is stored
 * and applied, then the web service APIs are reset, a DashboardMessage is published and the screen
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.Services;
using Ellalia.Mobile.AppXF.OtherResources;
using MvvmCross;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class SettingsViewModel : BaseViewModel, IBaseViewModel
    {
        #region Private Members

        VELLELORDistanceType _selectedDistanceType;
        VELLELORLanguage _selectedLanguage;
        List<VELLELORDistanceType> _distanceTypeList;
        List<VELLELORLanguage> _languageList;

        #endregion Private Members

        #region Overrides

        protected override string VmName => nameof(SettingsViewModel);

        public SettingsViewModel()
        {
            LeftImageHeader = Images.settings;
        }

        protected override void LanguageChanged(string vmName)
        {
            HeaderTitle = AppResource.Settings_BannerTitle;
        }

        public override Task Initialize()
        {
            // The lists and selections are filled synchronously before the base initialization
            // task is returned.
            UpdateSettingsLists();
            return base.Initialize();
        }

        #endregion Overrides

        #region Public Members

        public VELLELORDistanceType SelectedDistanceType
        {
            get => _selectedDistanceType;
            set
            {
                // Every assignment writes the setting through SetDistanceType, including the one
                // made while the lists load, even if the value is unchanged.
                SetProperty(ref _selectedDistanceType, value);
                SetDistanceType();
            }
        }

        public VELLELORLanguage SelectedLanguage
        {
            get => _selectedLanguage;
            // Assigning the language does not store it, so SetLanguage has to be called
            // separately.
            set => SetProperty(ref _selectedLanguage, value);
        }

        public List<VELLELORDistanceType> DistanceTypeList
        {
            get => _distanceTypeList;
            set => SetProperty(ref _distanceTypeList, value);
        }
        public List<VELLELORLanguage> LanguageList
        {
            get => _languageList;
            set => SetProperty(ref _languageList, value);
        }

        #endregion Public Members

        #region Private Functions

        void SetDistanceType()
        {
            // FirstOrDefault in UpdateSettingsLists yields null when no entry matches the stored
            // Id, and in that case nothing is written.
            if (SelectedDistanceType == null)
                return;

            UserSettingsService.SetSetting(SettingsTypeEnum.DistanceType, SelectedDistanceType.Id.ToString());
        }

        #endregion Private Functions

        #region Public Functions

        public void SelectedDistanceTypeChanged(int index)
        {
            // index must be a valid position in DistanceTypeList, matching the order the view
            // shows.
            SelectedDistanceType = DistanceTypeList[index];
        }

        public async void SelectedLanguageChanged(int index)
        {
            var lang = LanguageList[index];
            // check if user selected same language
            if (lang == SelectedLanguage)
                return;

            // The new language is saved and applied before the APIs are reset and the dashboard
            // message is sent. After that the screen closes.
            SelectedLanguage = lang;

            SetLanguage();
            Mvx.IoCProvider.Resolve<IWebService>().ResetApis();
            AlertService.Toast(AppResource.Common_Loading);
            
            Messenger.Publish(new DashboardMessage(this));
            await NavigationService.Close(this);
        }

        void SetLanguage()
        {
            if (SelectedLanguage == null)
                return;

            UserSettingsService.SetSetting(SettingsTypeEnum.AppLanguage, SelectedLanguage.Code);
            // This runs only after the new code has been written to the AppLanguage setting.
            ResourceProvider.SetAppLanguage();
        }

        void UpdateSettingsLists()
        {
            DistanceTypeList = ViewHelper.GetDistanceTypes();

            LanguageList = LanguageService.GetLanguagesDB();

            // The stored distance type is matched by Id. Assigning the property also writes the
            // match back as the setting.
            SelectedDistanceType = DistanceTypeList.FirstOrDefault(p => p.Id == UserSettingsService.UserDistanceType.Id);

            // A non-blank AppLanguage setting wins, matched by exact code. Otherwise the first
            // language whose code starts with the user's language code is taken; for example, a
            // user code "en" would match an entry "en-GB".
            var settingLanguage = UserSettingsService.GetSetting(SettingsTypeEnum.AppLanguage);
            if (settingLanguage != null && !string.IsNullOrWhiteSpace(settingLanguage.Value))
            {
                SelectedLanguage = LanguageList.FirstOrDefault(p => p.Code == settingLanguage.Value);
            }
            else
            {
                SelectedLanguage = LanguageList.FirstOrDefault(p => p.Code.StartsWith(UserSettingsService.UserLanguage.Code));
            }

            // The resolved language is written back and applied, so a choice made by prefix match
            // becomes a stored setting.
            SetLanguage();
        }

        #endregion Public Functions
    }

}
