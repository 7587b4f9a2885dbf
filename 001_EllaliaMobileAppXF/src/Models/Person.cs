namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// The signed-in person and the language chosen on the server.
    /// </summary>
    public class Person
    {
        public int Id { get; set; }

        public string LanguageCode { get; set; }
    }
}
