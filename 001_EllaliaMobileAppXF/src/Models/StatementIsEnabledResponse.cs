namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// A lookup flag; "1" means statements are enabled on mobile.
    /// </summary>
    public class StatementIsEnabledResponse
    {
        public string Value { get; set; }
    }
}
