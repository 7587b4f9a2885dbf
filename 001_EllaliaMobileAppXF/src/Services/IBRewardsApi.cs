/*
 * Declares a Refit client that fetches or adds agreements by type and posts member referrals, each
 * returning the raw response.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Models;
using Refit;

namespace Ellalia.Mobile.AppXF.Services
{
    [Headers(BaseRoutes.BRewardsBaseRoute)]
    public interface IBRewardsApi
    {
        /// <summary>
        /// Refit fills {type} from the argument and URL-encodes it.
        /// </summary>
        [Get("/Agreements/{type}/active")]
        Task<HttpResponseMessage> GetAgreement(string type);

        [Get("/Agreements/{type}/add")]
        Task<HttpResponseMessage> AddAgreement(string type);

        [Post("/MemberReferral")]
        Task<HttpResponseMessage> AddReferral(MemberReferralDto memberReferral);

    }
}
