/*
 * Handles the member's eVouchers. CheckMarketplaceIsLive is a void call, and IsMarketPlaceLive
 * reads the result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Models;

namespace Ellalia.Mobile.AppXF.Services
{
    public interface IMerchantCreditService
    {
        bool IsMarketPlaceLive { get; }

        void CheckMarketplaceIsLive();

        /// <summary>
        /// The implementation's WalletProducts never has null MerchantCredits.
        /// </summary>
        Task<WalletProducts> GetMyMerchantCredits();

        Task<MerchantCredit> GetMerchantAccount(string id);

        /// <summary>
        /// The amount and transactionId match the fields of RedeemRequest.
        /// </summary>
        Task<bool> Redeem(string id, decimal amount, string transactionId);

        Task<List<MerchantTransaction>> GetMerchantTransactions(string id);
    }
}
