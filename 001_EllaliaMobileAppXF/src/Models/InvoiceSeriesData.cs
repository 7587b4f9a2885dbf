/*
 * sqlite-net table row for an invoice series. Id is a local auto-incremented key, separate from
 * InvoiceSeriesId, and the row adds a DisplayNameThai column that InvoiceSeries lacks.
 */
using SQLite;

namespace Ellalia.Mobile.AppXF.Models
{
    public class InvoiceSeriesData
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public int InvoiceSeriesId { get; set; }

        public string SeriesName { get; set; }

        public string DisplayName { get; set; }

        public string DisplayNameThai { get; set; }

        public bool IsCurrent { get; set; }
    }
}
