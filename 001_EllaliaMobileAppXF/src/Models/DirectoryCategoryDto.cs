namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// A directory category as the server sends it; the app keeps it as a VELLELORCategory.
    /// </summary>
    public class DirectoryCategoryDto
    {
        public int DirectoryCategoryId { get; set; }

        public int? DirectoryParentCategoryId { get; set; }

        public int DirectoryGroupId { get; set; }

        public string DirectoryGroupName { get; set; }

        public int DirectoryGroupIndiciesId { get; set; }

        public string Text { get; set; }

        public int SortOrder { get; set; }

        public string IconPath { get; set; }
    }
}
