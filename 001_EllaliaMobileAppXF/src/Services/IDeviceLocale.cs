using System.Globalization;
using Auth0.OidcClient;

namespace Ellalia.Mobile.AppXF.Services
{
    /// <summary>
    /// What the phone provides: app version, sign-in client, locale, email and dialog setup.
    /// </summary>
    public interface IDeviceLocale
    {
        string AppVersion { get; }

        IAuth0Client AuthClient { get; }

        bool HasNotch { get; }

        CultureInfo GetCurrentCultureInfo();

        void InitAiFormsDialog();

        void SendEmail(string email);
    }
}
