/*
 * Lists Ellalia offices, either all of them or those of one country id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Models;

namespace Ellalia.Mobile.AppXF.Services
{
    public interface IOfficeService
    {
        Task<List<EllaliaOfficesDto>> GetBrokerages();

        Task<List<EllaliaOfficesDto>> GetBrokerages(int countryId);
    }
}
