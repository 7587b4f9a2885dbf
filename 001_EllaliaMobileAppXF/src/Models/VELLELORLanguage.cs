/*
 * sqlite-net language row with an explicit Id, Code and Name; LanguageName is ignored as a column
 * and is Name in upper case.
 */
using System;
using SQLite;

namespace Ellalia.Mobile.AppXF.Models
{
    public class VELLELORLanguage
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        [Ignore]
        public string LanguageName => Name.ToUpper();
    }
}
