/*
 * sqlite-net row for a category, with a display name, image, link, sort order, parent and group
 * fields.
 */
using SQLite;

namespace Ellalia.Mobile.AppXF.Models
{
    public class VELLELORCategory
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Indexed makes sqlite-net build an index on this column, which speeds lookups by
        /// CategoryId; Id stays the local auto-incremented key.
        /// </summary>
        [Indexed]
        public int CategoryId { get; set; }

        public int ParentCategoryId { get; set; }

        public int SortOrder { get; set; }

        public string DisplayName { get; set; }

        public string ImageUrl { get; set; }

        public string Url { get; set; }

        public int GroupId { get; set; }

        public string GroupName { get; set; }

        public int GroupIndiciesId { get; set; }
    }
}
