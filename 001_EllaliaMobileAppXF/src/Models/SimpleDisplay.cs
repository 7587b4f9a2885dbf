namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// A plain text row, e.g. a location suggestion.
    /// </summary>
    public class SimpleDisplay
    {
        public string DisplayName { get; set; }
    }
}
