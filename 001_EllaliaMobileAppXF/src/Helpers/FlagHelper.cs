/*
 * Maps either a country enum value or a culture code to a flag image file name, then formats that
 * name for the running platform. Both overloads use the same image names and the same Australia
 * fallback, so a new flag has to be added to both switches to keep them consistent.
 */
using System;
using Ellalia.Mobile.AppXF.Enums;
using Xamarin.Forms;

namespace Ellalia.Mobile.AppXF.Helpers
{
    public static class FlagHelper
    {
        public static string GetFlagImage(int countryCode)
        {
            string image;

            // Any int is cast without a check, so a value outside the listed cases, including one
            // the enum does not define, takes the default.
            switch ((CountryEnums)countryCode)
            {
                case CountryEnums.UnitedArabEmirates:
                    image = "ic_flaguae";
                    break;
                case CountryEnums.Cyprus:
                    image = "ic_flagcyprus";
                    break;
                case CountryEnums.UnitedKingdom:
                    image = "ic_flaguk";
                    break;
                case CountryEnums.NewZealand:
                    image = "ic_flagnewzealand";
                    break;
                case CountryEnums.SouthAfrica:
                    image = "ic_flagsouthafrica";
                    break;
                case CountryEnums.Thailand:
                    image = "ic_flagthailand";
                    break;
                default:
                    image = "ic_flagaustralia";
                    break;
            }

            // Android gets the bare file name in lower case, while other platforms get a
            // ButtonImages/ path with the case left as is; Thailand gives ic_flagthailand.png or
            // ButtonImages/ic_flagthailand.png.
            return Device.RuntimePlatform == Device.Android ? $"{image}.png".ToLower() : $"ButtonImages/{image}.png";
        }

        public static string GetFlagImage(string cultureCode)
        {
            string image;

            // Matching is exact and case-sensitive, so en-gb or a null code falls through to the
            // Australia default.
            switch (cultureCode)
            {
                case "ar-AE":
                    image = "ic_flaguae";
                    break;
                case "cy-CY":
                    image = "ic_flagcyprus";
                    break;
                case "en-GB":
                    image = "ic_flaguk";
                    break;
                case "en-NZ":
                    image = "ic_flagnewzealand";
                    break;
                case "en-ZA":
                    image = "ic_flagsouthafrica";
                    break;
                case "th-TH":
                    image = "ic_flagthailand";
                    break;
                default:
                    image = "ic_flagaustralia";
                    break;
            }

            return Device.RuntimePlatform == Device.Android ? $"{image}.png".ToLower() : $"ButtonImages/{image}.png";
        }
    }
}
