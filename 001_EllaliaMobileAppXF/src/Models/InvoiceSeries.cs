/*
 * An invoice series with an id, a series name, a display name and a flag marking whether it is
 * current.
 */
namespace Ellalia.Mobile.AppXF.Models
{
    public class InvoiceSeries
    {
        public int InvoiceSeriesId { get; set; }

        public string SeriesName { get; set; }

        public string DisplayName { get; set; }

        public bool IsCurrent { get; set; }
    }
}
