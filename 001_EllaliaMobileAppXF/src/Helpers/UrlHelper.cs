using System.Collections.Generic;
using System.Linq;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.Services;
using MvvmCross;

namespace Ellalia.Mobile.AppXF.Helpers
{
    /// <summary>
    /// The web pages the menus open, from the links the server gave at login. An empty string
    /// means the server gave none.
    /// </summary>
    public static class UrlHelper
    {
        private static readonly MenuLinks[] EducationLinks =
        {
            MenuLinks.TradeRules, MenuLinks.Tips, MenuLinks.TipsinThai, MenuLinks.AboutUs, MenuLinks.Blog, MenuLinks.Magazine, MenuLinks.Privacy
        };

        private static ILinkService LinkService => Mvx.IoCProvider.Resolve<ILinkService>();

        /// <summary>
        /// Copies of the education links the server gave, so callers may change them.
        /// </summary>
        public static List<MobileLinks> GetEducationLinks()
        {
            return EducationLinks.Select(link => new MobileLinks { LinkType = link, Code = "Mobile." + link, Url = LinkService.GetLink(link) })
                .Where(link => !string.IsNullOrWhiteSpace(link.Url))
                .ToList();
        }

        public static string GetWhatsOnUrl() => LinkService.GetLink(MenuLinks.WhatsOn);

        public static string GetTermsAndConditionsUrl() => LinkService.GetLink(MenuLinks.TermsAndConditions);

        public static string GetTravelUrl() => LinkService.GetLink(MenuLinks.Travel);

        public static string GetRealEstateUrl() => LinkService.GetLink(MenuLinks.RealEstate);

        public static string GetSeeHowUrl() => LinkService.GetLink(MenuLinks.SeeHow);

        public static string GetMembersPlusUrl() => LinkService.GetLink(MenuLinks.MembersPlus);

        public static string GetReferBusinessUrl() => LinkService.GetLink(MenuLinks.ReferBusiness);
    }
}
