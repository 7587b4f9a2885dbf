using System.Collections.Generic;

namespace Ellalia.Mobile.AppXF.Models
{
    /// <summary>
    /// The outcome of checking one entry; Summary is the text shown under the field.
    /// </summary>
    public class ValidationResult
    {
        public bool IsValid { get; set; }

        public string Summary { get; set; }

        public IEnumerable<string> ErrorMessages { get; set; }
    }
}
