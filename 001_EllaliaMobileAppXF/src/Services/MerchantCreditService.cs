/*
 * Wraps the web service's merchant credit calls (wallet credits, a merchant account, redeeming and
 * transaction history) and keeps a marketplace flag. CheckMarketplaceIsLive must be called to set
 * IsMarketPlaceLive, which stays false until then.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Models;
using MvvmCross;

namespace Ellalia.Mobile.AppXF.Services
{
    public class MerchantCreditService : IMerchantCreditService
    {
        private IWebService WebService => Mvx.IoCProvider.Resolve<IWebService>();
        private IUserService UserService => Mvx.IoCProvider.Resolve<IUserService>();

        public List<MerchantCredit> UserMerchantCredits { get; set; }

        public void CheckMarketplaceIsLive()
        {
            try
            {
                // The flag copies the user service's IsNzOrAu; if reading it throws, the flag is
                // set false and only the message is logged.
                IsMarketPlaceLive = UserService.IsNzOrAu;
            }
            catch (Exception e)
            {
                IsMarketPlaceLive = false;
                Debug.WriteLine(e.Message);
            }
        }

        public bool IsMarketPlaceLive { get; private set; }

        public async Task<WalletProducts> GetMyMerchantCredits()
        {
            var result = await WebService.GetMyMerchantCredits();
            return result.Content;
        }

        public async Task<MerchantCredit> GetMerchantAccount(string id)
        {
            var result = await WebService.GetMerchantAccount(id);
            return result.Content;
        }

        /// <summary>
        /// Amount and transactionId are sent together as a RedeemRequest, and the response's
        /// boolean content is returned.
        /// </summary>
        public async Task<bool> Redeem(string id, decimal amount, string transactionId)
        {
            var result = await WebService.Redeem(id, new RedeemRequest {Amount = amount, TransactionId = transactionId});
            return result.Content;
        }

        public async Task<List<MerchantTransaction>> GetMerchantTransactions(string id)
        {
            var result = await WebService.GetMerchantTransactions(id);
            return result.Content;
        }
    }
}
