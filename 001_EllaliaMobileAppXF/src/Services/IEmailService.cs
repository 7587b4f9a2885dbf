/*
 * Sends a pay or a sale TransactionNotification for the server to email.
 */
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Models;

namespace Ellalia.Mobile.AppXF.Services
{
    public interface IEmailService
    {
        Task SendPayNotification(TransactionNotification content);

        Task SendSaleNotification(TransactionNotification content);
    }
}
