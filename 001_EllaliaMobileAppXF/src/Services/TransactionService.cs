/*
 * Wraps the web service's transaction calls (reading, creating, paying, completing and updating
 * online and manual sales, plus merchant validation and member payment), each returning the
 * response's Content. Two methods adjust the result: CreateManualSale clears the error text on
 * success, and ValidateMerchant turns a response error into a transaction that carries it. The web
 * service is resolved from the MvvmCross container on each call.
 */
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Models;
using MvvmCross;

namespace Ellalia.Mobile.AppXF.Services
{
    public class TransactionService : ITransactionService
    {
        private IWebService WebService => Mvx.IoCProvider.Resolve<IWebService>();

        public async Task<OnlineTransactionInfo> GetTransactionInfo(int transactionId)
        {
            var result = await WebService.GetTransactionInfo(transactionId);
            return result.Content;
        }

        public async Task<OnlineTransactionInfo> BucqiCreateTransaction(ExternalTransactionIntent externalReference)
        {
            var result = await WebService.BucqiCreateTransaction(externalReference);
            return result.Content;
        }

        public async Task<OnlineTransactionInfo> CompleteManualSale(CurrentOnlineTransactionDto transaction)
        {
            var result = await WebService.CompleteManualSale(transaction);
            return result.Content;
        }

        public async Task<OnlineTransactionInfo> CreateManualSale(ManualTransactionIntent transaction)
        {
            var result = await WebService.CreateManualSale(transaction);
            var transactionInfo = result.Content; 
            if (transactionInfo != null)
                transactionInfo.ErrorMessage = transactionInfo.TransactionId > 0 ? "" : transactionInfo.ErrorMessage;
            return transactionInfo;
        }

        public async Task<OnlineTransactionInfo> CustomerCreateTransaction(CustomerTransactionIntent transaction)
        {
            var result = await WebService.CustomerCreateTransaction(transaction);
            return result.Content;
        }

        public async Task<OnlineTransactionInfo> MerchantCreateTransaction(MerchantTransactionIntent transaction)
        {
            var result = await WebService.MerchantCreateTransaction(transaction);
            return result.Content;
        }

        public async Task<OnlineTransactionInfo> PayOnlineTransaction(CurrentOnlineTransactionDto transaction)
        {
            var result = await WebService.PayOnlineTransaction(transaction);
            return result.Content;
        }

        public async Task<OnlineTransactionInfo> UpdateTransactionStatus(CurrentOnlineTransactionDto transaction)
        {
            var result = await WebService.UpdateTransactionStatus(transaction);
            return result.Content;
        }

        public async Task<GBTransaction> ValidateMerchant(GBTransaction transaction)
        {
            var result = await WebService.ValidateMerchant(transaction);

            // A non-blank error on the response wins over any content: the caller gets a new
            // transaction holding only that message, with IsProcessed false.
            if (!string.IsNullOrWhiteSpace(result.ErrorMessage))
            {
                return new GBTransaction { ErrorMessage = result.ErrorMessage, IsProcessed = false };
            }
            // With no error, the content is returned as received, which can be null.
            return result.Content;
        }

        /// <summary>
        /// Returns the response content without checking its error message, unlike
        /// ValidateMerchant.
        /// </summary>
        public async Task<GBTransaction> PayMember(GBTransaction transaction)
        {
            var result = await WebService.PayMember(transaction);
            return result.Content;
        }
    }
}
