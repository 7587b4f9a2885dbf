namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// A heading with its text, e.g. one condition of an eVoucher.
    /// </summary>
    public class TitleDetailModel
    {
        public string Title { get; set; }

        public string Detail { get; set; }
    }
}
