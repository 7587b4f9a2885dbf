using System.Collections.Generic;
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Models;
using MvvmCross;

namespace Ellalia.Mobile.AppXF.Services
{
    /// <summary>
    /// The Ellalia offices (brokerages), all of them or those of one country.
    /// </summary>
    public class OfficeService : IOfficeService
    {
        private IWebService WebService => Mvx.IoCProvider.Resolve<IWebService>();

        public async Task<List<EllaliaOfficesDto>> GetBrokerages()
        {
            return (await WebService.GetBrokerages()).Content;
        }

        public async Task<List<EllaliaOfficesDto>> GetBrokerages(int countryId)
        {
            return (await WebService.GetBrokerages(countryId)).Content;
        }
    }
}
