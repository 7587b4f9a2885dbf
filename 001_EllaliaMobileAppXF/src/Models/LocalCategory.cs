namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// A category a directory listing belongs to, as shown on its detail screen.
    /// </summary>
    public class LocalCategory
    {
        public int CategoryId { get; set; }

        public string DisplayName { get; set; }
    }
}
