/*
 * Forwards pay and sale transaction notifications to the web service, resolved from the MvvmCross
 * container on each call; each method finishes when the request task completes.
 */
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Models;
using MvvmCross;

namespace Ellalia.Mobile.AppXF.Services
{
    public class EmailService : IEmailService
    {
        private IWebService WebService => Mvx.IoCProvider.Resolve<IWebService>();

        public async Task SendPayNotification(TransactionNotification content)
        {
             await WebService.SendPayNotification(content);
        }
        
        public async Task SendSaleNotification(TransactionNotification content)
        {
             await WebService.SendSaleNotification(content);
        }
    }
}
