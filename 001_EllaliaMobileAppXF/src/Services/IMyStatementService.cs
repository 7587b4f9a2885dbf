/*
 * Provides invoice series for a span of months, 24 by default, and one month's statement as text.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Models;

namespace Ellalia.Mobile.AppXF.Services
{
    public interface IMyStatementService
    {
        Task<List<InvoiceSeriesData>> GetInvoiceSeries(int numberOfMonths = 24);

        Task<string> GetInvoiceStatement(int year, int month);
    }
}
