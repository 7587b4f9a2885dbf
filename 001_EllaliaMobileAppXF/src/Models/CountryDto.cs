/*
 * A country held as two strings, its Name and its DisplayName.
 */
namespace Ellalia.Mobile.AppXF.Models
{
    public class CountryDto
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }
    }
}
