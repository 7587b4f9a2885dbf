/*
 * Caches the app's mobile links and looks up a link's URL by menu type. RequestMobileLinks must
 * finish before GetLink can find anything: it empties the cache, then keeps only codes starting
 * with "Mobile." and tags each with a link type parsed from its code.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Enums;
using Ellalia.Mobile.AppXF.Extensions;
using Ellalia.Mobile.AppXF.Models;
using MvvmCross;
using Xamarin.Forms.Internals;

namespace Ellalia.Mobile.AppXF.Services
{
    public class LinkService : ILinkService
    {
        /// <summary>
        /// Resolved once when the service is built, unlike the other services, which resolve on
        /// each call.
        /// </summary>
        private readonly IWebService WebService = Mvx.IoCProvider.Resolve<IWebService>();
        private List<MobileLinks> MobileLinksList = new List<MobileLinks>();

        public async Task RequestMobileLinks()
        {
            if (MobileLinksList == null) MobileLinksList = new List<MobileLinks>();
            if (MobileLinksList?.Count > 0) MobileLinksList.Clear();

            var response = await WebService.GetMobileLinks();
            var links = response.Content;
            if (links is { Count: > 0 })
                links.Where(p => p.Code.StartsWith("Mobile."))
                    .ForEach(obj =>
                    {
                        obj.LinkType = obj.Code.ToLinkType();
                        MobileLinksList.Add(obj);
                    });
        }

        public string GetLink(MenuLinks menuLink)
        {
            var link = MobileLinksList.FirstOrDefault(p => p.LinkType == menuLink);
            if (link != null) return link.Url;
            // An unknown link type, or a cache that has not been filled yet, yields an empty
            // string.
            return "";
        }
    }
}
