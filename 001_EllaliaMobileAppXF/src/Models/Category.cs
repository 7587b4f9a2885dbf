namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// A directory search: by category when CategoryId is above 0, otherwise by SearchString.
    /// </summary>
    public class Category
    {
        public int CategoryId { get; set; }

        public string SearchString { get; set; }
    }
}
