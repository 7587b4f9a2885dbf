/*
 * Turns enum members into menu text and pictures: raw names, captions in the app's language, and
 * button images.
 */
using System;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.OtherResources;
using Ellalia.Mobile.AppXF.Resources;

namespace Ellalia.Mobile.AppXF.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The member's name as written, e.g. CodeEnum.showAccount gives "showAccount".
        /// </summary>
        public static string ToStringValue(this Enum value)
        {
            return value.ToString();
        }

        /// <summary>
        /// The link's caption in the app's language, from the "MenuLinks_" + name resource.
        /// </summary>
        public static string ToLinkText(this MenuLinks link)
        {
            // A missing resource makes GetString return null, so the bare member name, e.g.
            // "TradeRules", is shown instead.
            return AppResource.ResourceManager.GetString("MenuLinks_" + link, AppResource.Culture) ?? link.ToString();
        }

        public static string ToButtonImage(this MenuLinks link)
        {
            switch (link)
            {
                case MenuLinks.TradeRules:
                    return Images.rules;
                // Both tip links, English and Thai, share one image.
                case MenuLinks.Tips:
                case MenuLinks.TipsinThai:
                    return Images.tips;
                case MenuLinks.AboutUs:
                    return Images.aboutus;
                case MenuLinks.Blog:
                    return Images.blog;
                case MenuLinks.Magazine:
                    return Images.magazine;
                case MenuLinks.Privacy:
                    return Images.privacy;
                // Links with no picture of their own, e.g. WhatsOn, SeeHow or None, get the
                // documentation image.
                default:
                    return Images.documentation;
            }
        }
    }
}
