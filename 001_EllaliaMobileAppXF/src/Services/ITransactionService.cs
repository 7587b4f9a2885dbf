/*
 * Creates online transactions, each returning an OnlineTransactionInfo. There are separate
 * creation calls for a customer, a merchant, a manual sale and the Bucqi external reference. The
 * CurrentOnlineTransactionDto calls then complete, pay or update an existing transaction, and
 * GetTransactionInfo reads one by id.
 */
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Models;

namespace Ellalia.Mobile.AppXF.Services
{
    public interface ITransactionService
    {
        Task<OnlineTransactionInfo> GetTransactionInfo(int transactionId);

        Task<OnlineTransactionInfo> BucqiCreateTransaction(ExternalTransactionIntent externalReference);

        Task<OnlineTransactionInfo> CompleteManualSale(CurrentOnlineTransactionDto transaction);

        Task<OnlineTransactionInfo> CreateManualSale(ManualTransactionIntent transaction);

        Task<OnlineTransactionInfo> CustomerCreateTransaction(CustomerTransactionIntent transaction);

        Task<OnlineTransactionInfo> MerchantCreateTransaction(MerchantTransactionIntent transaction);

        Task<OnlineTransactionInfo> PayOnlineTransaction(CurrentOnlineTransactionDto transaction);

        Task<OnlineTransactionInfo> UpdateTransactionStatus(CurrentOnlineTransactionDto transaction);

        /// <summary>
        /// This call alone takes and returns a GBTransaction instead of an OnlineTransactionInfo.
        /// </summary>
        Task<GBTransaction> ValidateMerchant(GBTransaction transaction);
    }
}
