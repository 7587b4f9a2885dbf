namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// A dashboard tile. ViewCode is the code its button sends.
    /// </summary>
    public class Promotion
    {
        public string ViewCode { get; set; }

        public string BackgroundImage { get; set; }

        public string TitleLine1 { get; set; }

        public string TitleLine2 { get; set; }

        public string SubTitle { get; set; }

        public string ButtonText { get; set; }
    }
}
