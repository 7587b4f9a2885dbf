/*
 * Declares a Refit client for merchant account, transaction and redeem calls, plus a
 * merchant-credit query that takes no id, all returning raw responses.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Models;
using Refit;
namespace Ellalia.Mobile.AppXF.Services
{
    [Headers(BaseRoutes.MarketplaceBaseRoute)]
    public interface IMarketplaceApi
    {
        #region Merchant App
        [Get("/GetMerchantAccount/{id}")]
        Task<HttpResponseMessage> GetMerchantAccount(string id);

        [Get("/GetMerchantTransaction/{id}")]
        Task<HttpResponseMessage> GetMerchantTransactions(string id);

        /// <summary>
        /// id fills the route slot; redeemRequest has no slot, so Refit serializes it as the
        /// request body.
        /// </summary>
        [Post("/Redeem/{id}")]
        Task<HttpResponseMessage> Redeem(string id, RedeemRequest redeemRequest);
        #endregion

        #region BMall MobileApp

        [Get("/GetMyMerchantCredits")]
        Task<HttpResponseMessage> GetMyMerchantCredits();

        #endregion
    }
}
