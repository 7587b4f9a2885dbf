/*
 * RequestMobileLinks is asynchronous, while GetLink synchronously returns the link for one menu
 * entry.
 */
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Enums;

namespace Ellalia.Mobile.AppXF.Services
{
    public interface ILinkService
    {
        Task RequestMobileLinks();

        string GetLink(MenuLinks menuLink);
    }
}
