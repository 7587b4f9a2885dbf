/*
 * Provides the default language, the culture, app language setup and currency text cleanup.
 */
using System.Globalization;
using Ellalia.Mobile.AppXF.Models;

namespace Ellalia.Mobile.AppXF.Services
{
    public interface IResourceProviderService
    {
        Language DefaultLanguage { get; }

        CultureInfo Culture { get; }

        void SetAppLanguage();

        string CleanCurrencyString(string value);
    }
}
