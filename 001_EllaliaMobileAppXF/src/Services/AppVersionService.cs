/*
 * Fetches from the server the minimum app version supported on this platform and stores it in
 * SupportedAppVersion. It then compares that value with the installed version. GetMinimumVersion
 * has to run before IsVersionSupported, which parses the stored string.
 */
using MvvmCross;
using Ellalia.Mobile.AppXF.Models;
using Xamarin.Essentials;

using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Ellalia.Mobile.AppXF.Services
{
    public class AppVersionService : IAppVersionService
    {
        public string SupportedAppVersion { get; private set; }

        private IDeviceLocale DeviceLocale => Mvx.IoCProvider.Resolve<IDeviceLocale>();
        private IWebService WebService => Mvx.IoCProvider.Resolve<IWebService>();

        public async Task<string> GetMinimumVersion()
        {
            string deviceOsString = DeviceInfo.Platform == DevicePlatform.iOS ? "IOS" : "Android";

            var response = await WebService.GetMinimumVersion(deviceOsString);

            SupportedAppVersion = response.Content;

            return SupportedAppVersion;
        }

        public bool IsVersionSupported()
        {
            // Parenthesised text is removed before parsing. An AppVersion of "1.4.2 (87)" becomes
            // 1.4.2, which passes against a minimum of 1.4.0 or 1.4.2 but not 1.5.
            Version localVersion = new Version(Regex.Replace(DeviceLocale.AppVersion, @"\([^)]+\)", string.Empty).Trim());

            Version supportedVersion = new Version(SupportedAppVersion);

            return supportedVersion <= localVersion;
        }
    }
}
