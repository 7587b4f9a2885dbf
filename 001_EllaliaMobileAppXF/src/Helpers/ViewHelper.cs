/*
 * Static helpers for view models: actions that leave the app (maps, phone, email, browser),
 * navigation to the in-app web page, distance maths, and number and currency formatting. Services
 * are resolved from the MvvmCross container on each property access, so they must be registered
 * before any helper that uses them runs. The async void methods run fire-and-forget and cannot be
 * awaited by callers. Their dialling and external-browser calls are wrapped, so platform failures
 * are logged and shown as a toast. GetDistance results reach listings in kilometres through
 * CalculateDistance, and FormatDistance turns a kilometre value into the user's chosen unit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.Services;
using Ellalia.Mobile.AppXF.ViewModels;
using MvvmCross;
using MvvmCross.Navigation;
using Xamarin.Essentials;

namespace Ellalia.Mobile.AppXF.Helpers
{
    public static class ViewHelper
    {
        public static decimal MaximumValidAmount { get; set; }

        private static IMvxNavigationService NavigationService => Mvx.IoCProvider.Resolve<IMvxNavigationService>();
        private static IUserService UserService => Mvx.IoCProvider.Resolve<IUserService>();
        private static IDeviceLocale DeviceLocaleService => Mvx.IoCProvider.Resolve<IDeviceLocale>();
        private static ILanguageService LanguageService => Mvx.IoCProvider.Resolve<ILanguageService>();
        private static IAlertService AlertService => Mvx.IoCProvider.Resolve<IAlertService>();

        public static void RaiseFindOnMap(double latitude, double longitude, string address)
        {
            var location = new Xamarin.Essentials.Location(latitude, longitude);
            var options = new MapLaunchOptions { Name = address };

            // The address is used as the pin name; the map opens at the given coordinates.
            Map.OpenAsync(location, options);
        }

        public static async void RaiseMakeCall(string name, string number)
        {
            // The prompt shows the name and the number on separate lines, and nothing is dialled
            // unless the user confirms.
            var shouldCall = await AlertService.ConfirmAsync($"{AppResource.Call_Call} {name} {Environment.NewLine}{number}", $"{AppResource.Call_CallNow}?", AppResource.Call_CallNow, AppResource.Call_NoThanks);
            if (shouldCall)
            {
                try
                {
                    // Keeps only +, digits and spaces, then removes the spaces; for example, +61
                    // (2) 1234-56 becomes +61 2 123456 and then +612123456.
                    PhoneDialer.Open(RemoveNonNumeric(number).Replace(" ", string.Empty));
                }
                catch (Exception exc)
                {
                    Debug.WriteLine($"RaiseMakeCall exception: {exc.Message}");
                    AlertService.Toast(AppResource.FailedToContact);
                }
            }
        }

        public static async void RaiseMakeCall(string[] numbers)
        {
            // The action sheet returns the tapped label, so each entry in numbers serves as both
            // the display text and the string that gets dialled.
            var number = await AlertService.ActionSheetAsync($"{AppResource.Call_CallNow}?", AppResource.Common_Cancel, null, null, numbers);
            // An empty choice or Cancel dials nothing.
            if (string.IsNullOrWhiteSpace(number) || number.Equals(AppResource.Common_Cancel)) return;

            try
            {
                PhoneDialer.Open(RemoveNonNumeric(number).Replace(" ", string.Empty));
            }
            catch (Exception exc)
            {
                Debug.WriteLine($"RaiseMakeCall exception: {exc.Message}");
                AlertService.Toast(AppResource.FailedToContact);
            }
        }

        public static void RaiseSendEmail(string email)
        {
            try
            {
                // Sending is handed to the device locale service; any exception it throws becomes
                // the email-failure toast.
                DeviceLocaleService.SendEmail(email);
            }
            catch (Exception exc)
            {
                Debug.WriteLine($"RaiseSendEmail exception: {exc.Message}");
                AlertService.Toast(AppResource.FailedToOpenEmail);
            }
        }

        public static async void ShowInAppBrowser(string url, string headerTitle)
        {
            var webUrl = !url.Contains("http") ? $"http://{url}" : url;
            await NavigationService.Navigate<InAppWebDisplayViewModel, InAppViewModelParams>(new InAppViewModelParams
            {
                WebUrl = webUrl,
                HeaderTitle = headerTitle
            });
        }

        public static async void RaiseShowUrl(string url, bool inBrowserController = true)
        {
            if (string.IsNullOrWhiteSpace(url)) return;

            var webUrl = !url.Contains("http") ? $"http://{url}" : url;

            try
            {
                // SystemPreferred opens an in-app browser where the platform has one; External
                // hands the URL to the default browser app.
                if (inBrowserController)
                {
                    await Browser.OpenAsync(webUrl, BrowserLaunchMode.SystemPreferred);
                }
                else
                {
                    await Browser.OpenAsync(webUrl, BrowserLaunchMode.External);
                }
            }
            catch (Exception exc)
            {
                Debug.WriteLine($"RaiseShowUrl exception: {exc.Message}");
                AlertService.Toast(AppResource.FailedToOpenWebsite);
            }
        }

        public static double GetDistance(double destLat, double destLon, double originLat, double originLon, char unit)
        {
            var theta = destLon - originLon;
            // Spherical law of cosines: dist here is the cosine of the central angle between the
            // two points.
            double dist = Math.Sin(Deg2Rad(destLat)) * Math.Sin(Deg2Rad(originLat)) + Math.Cos(Deg2Rad(destLat)) * Math.Cos(Deg2Rad(originLat)) * Math.Cos(Deg2Rad(theta));

            // Rounding can put the cosine of the same point just above 1, where Acos has no value.
            dist = Math.Acos(Math.Min(dist, 1));
            // The angle in degrees times 60 gives nautical miles, and times 1.1515 gives statute
            // miles; one degree of latitude comes to about 69.09 miles, or about 111.2 km with K.
            dist = dist / Math.PI * 180.0;
            dist = dist * 60 * 1.1515;
            // K converts to kilometres and N to nautical miles; any other unit leaves statute
            // miles.
            switch (unit)
            {
                case 'K':
                    dist *= 1.609344;
                    break;
                case 'N':
                    dist *= 0.8684;
                    break;
            }
            return dist;
        }

        private static double Deg2Rad(double deg)
        {
            return deg * Math.PI / 180.0;
        }

        public static void CalculateDistance(ref DirectoryListing listing, GeoPoint location)
        {
            // A coordinate of exactly 0 counts as missing, so a listing on the equator or the
            // prime meridian gets no distance.
            if (location == null || listing.Latitude == 0 || listing.Longitude == 0)
            {
                listing.Distance = "";
            }
            else
            {
                var lat2 = listing.Latitude;
                var lon2 = listing.Longitude;

                // Repeats the listing check and adds the same zero test for the user's location
                // before computing.
                if (lat2 != 0 && lon2 != 0 && location.Latitude != 0 && location.Longitude != 0)
                {
                    var result = GetDistance(lat2, lon2, location.Latitude, location.Longitude, 'K');
                    // Stored as the unrounded kilometre value in default double format.
                    listing.Distance = result.ToString();
                }
                else
                {
                    listing.Distance = string.Empty;
                }
            }
        }

        public static string RemoveNonNumeric(string text)
        {
            // Builds the result by string concatenation and trims leading and trailing spaces; an
            // empty input, or one where every character is rejected, returns an empty string.
            var builder = "";
            var acceptableChars = "+1234567890 ";
            foreach (var c in text)
            {
                builder += acceptableChars.Contains(c.ToString()) ? c.ToString() : "";
            }
            return builder.Trim();
        }

        public static List<VELLELORDistanceType> GetDistanceTypes()
        {
            return new List<VELLELORDistanceType>
            {
                GetDistanceType(1),
                GetDistanceType(2)
            };
        }

        public static VELLELORDistanceType GetDistanceType(int distanceTypeId)
        {
            // An id other than 1 or 2 returns an empty type with default field values.
            var type = new VELLELORDistanceType();
            switch (distanceTypeId)
            {
                case 1:
                    type = new VELLELORDistanceType { Id = 1, Name = AppResource.Distance_Metric, ShortName = "km", MinorName = "m" };
                    break;
                case 2:
                    type = new VELLELORDistanceType { Id = 2, Name = AppResource.Distance_Imperial, ShortName = "mi", MinorName = "feet" };
                    break;
            }
            return type;
        }

        public static string FormatTradeCurrency(this decimal amount, bool includeCurrencyCode = false, string currencyTradeSymbol = "", string currencyCode = "")
        {
            // The number format, including the decimal and grouping separators, follows the user's
            // app language, while the symbol is replaced below.
            var cultureInfo = new System.Globalization.CultureInfo(LanguageService.MyLanguage.Code);
            // An explicit symbol wins, then the account's trade symbol, and otherwise there is no
            // symbol.
            cultureInfo.NumberFormat.CurrencySymbol = !string.IsNullOrEmpty(currencyTradeSymbol)
                ? currencyTradeSymbol
                : UserService.AccountDetails?.CurrencyTradeSymbol ?? string.Empty;

            StringBuilder returnValue = new StringBuilder();
            //Will return eg $2.34
            returnValue.Append(amount.ToString("C", cultureInfo));
            //if needed to indicate it is a trade currency, will append (BC)
            if (includeCurrencyCode)
            {
                // With no code passed and none on the account, the text stays empty and the output
                // ends with (); with symbol $ and code XYZ under en-AU, 2.34 gives $2.34 (XYZ).
                var currencyText = string.Empty;
                //Default to user settings as this should return the calling user
                if(string.IsNullOrWhiteSpace(currencyCode))
                {
                    if (!string.IsNullOrWhiteSpace(UserService.AccountDetails?.CurrencyCode))
                    {
                        currencyText = UserService.AccountDetails?.CurrencyCode;
                    }
                }
                else
                {
                    //Use the code passed as a parameter
                    currencyText = currencyCode;
                }
            
                returnValue.Append(" (" + currencyText + ")");
            }
            return returnValue.ToString();
        }

        public static string FormatDistance(this double distance)
        {
            // Zero counts as no distance and gives an empty string.
            if (distance == 0) return "";
            var settings = Mvx.IoCProvider.Resolve<IUserSettingsService>();
            var distanceType = settings.UserDistanceType;
            string ret;
            if (distanceType.ShortName.ToLower() == "km") //metric
            {
                // In metric, 1 km and above shows one decimal with the short name, and below 1 km
                // shows whole metres; for example, 0.45 gives 450m and 2.0 gives 2.0km.
                var radiusResult = distance >= 1 ? distance.ToString("N1") : (distance * 1000).ToString("N0");
                var radiusShortName = distance >= 1 ? distanceType.ShortName : distanceType.MinorName;
                ret = radiusResult + radiusShortName;
            }
            else //imperial
            {
                var radiusMiles = distance * 0.621371; //we must use km for the api
                // Imperial switches to feet below half a mile; 0.5 km is about 0.31 mi and shows
                // as about 1,640feet depending on culture separators, while 1 km shows 0.6mi.
                var radiusResult = radiusMiles >= 0.5 ? radiusMiles.ToString("N1") : (radiusMiles * 5280).ToString("N0");
                var radiusShortName = radiusMiles >= 0.5 ? distanceType.ShortName : distanceType.MinorName;
                ret = radiusResult + radiusShortName;
            }
            // Drops a trailing .0 before the short name, so 2.0km becomes 2km, while a value such
            // as 2.5km is left unchanged.
            return ret.Replace(".0" + distanceType.ShortName, distanceType.ShortName ?? "");
        }
    }
}
