namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// A payment started from an outside reference, e.g. a Bucqi QR code ("Bucqi", "BucqiTentCard").
    /// </summary>
    public class ExternalTransactionIntent
    {
        public string ExternalId { get; set; }

        public string ExternalSource { get; set; }
    }
}
