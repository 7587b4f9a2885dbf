namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// A language by its culture code, e.g. "th-TH".
    /// </summary>
    public class Language
    {
        public Language(string code)
        {
            Code = code;
        }

        public Language(int id, string code, string name)
        {
            Id = id;
            Code = code;
            Name = name;
        }

        public int Id { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }
    }
}
