using Ellalia.Mobile.AppXF.Enums;

namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// A side menu row. ShowSeparator draws a line under it, ending a group.
    /// </summary>
    public class SideMenuModel
    {
        public string Name { get; set; }

        public string Icon { get; set; }

        public CodeEnum Code { get; set; }

        public bool ShowArrowIcon { get; set; }

        public bool ShowSeparator { get; set; }
    }
}
