namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// The identity reply, which holds the person.
    /// </summary>
    public class PersonLanguage
    {
        public Person Person { get; set; }
    }
}
