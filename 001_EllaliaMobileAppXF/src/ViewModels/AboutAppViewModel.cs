/*
 * Backs the About screen. The constructor sets the header icon. Each language change resets the
 * header title and rebuilds the details, which expose the app version and, for non-live profiles,
 * an upper-cased profile label. Both values are bindable properties raised through SetProperty.
 */
using Ellalia.Mobile.AppXF.Resources;
using System;
using System.Threading.Tasks;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class AboutAppViewModel : BaseViewModel
    {
        string _version;
        string _testingProfile;

        protected override string VmName => "AboutAppViewModel";

        public AboutAppViewModel()
        {
            LeftImageHeader = OtherResources.Images.info;
        }

        public override Task Initialize()
        {
            return base.Initialize();
        }

        protected override void LanguageChanged(string vmName)
        {
            HeaderTitle = AppResource.About_BannerTitle;

            CreateDetailsList();
        }

        private void CreateDetailsList()
        {
            // Version is read again from DeviceLocale on every language change rather than cached
            // once.
            Version = DeviceLocale.AppVersion;

            // On the Live profile TestingProfile is never assigned, so it keeps its prior value,
            // which is null at first. Any profile not listed in the switch falls back to the
            // upper-cased Test label.
            if (MvxApp.ActiveProfile != Enums.ActiveProfiles.Live)
            {
                TestingProfile = MvxApp.ActiveProfile switch
                {
                    Enums.ActiveProfiles.Test => AppResource.About_ProfileTest.ToUpper(),
                    Enums.ActiveProfiles.Feature => AppResource.About_ProfileFeature.ToUpper(),
                    Enums.ActiveProfiles.PreProd => AppResource.About_ProfilePreProd.ToUpper(),
                    Enums.ActiveProfiles.Live => AppResource.About_ProfileLive,
                    _ => AppResource.About_ProfileTest.ToUpper(),
                };
            }
        }

        public string Version
        {
            get => _version;
            set => SetProperty(ref _version, value);
        }
        public string TestingProfile
        {
            get => _testingProfile;
            set => SetProperty(ref _testingProfile, value);
        }
    }
}
