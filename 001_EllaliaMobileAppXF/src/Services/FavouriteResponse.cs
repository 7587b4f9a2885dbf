/*
 * Carries a favourite entry's integer Id and its DirectoryId string.
 */
namespace Ellalia.Mobile.AppXF.Services
{
    public class FavouriteResponse
    {
        public int Id { get; set; }

        public string DirectoryId { get; set; }
    }
}
