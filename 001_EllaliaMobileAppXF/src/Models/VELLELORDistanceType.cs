/*
 * sqlite-net row for a distance unit with an explicit Id and full, short and minor names.
 */
using System;
using Xamarin.Essentials;
using SQLite;
using Xamarin.Forms;

namespace Ellalia.Mobile.AppXF.Models
{
    public class VELLELORDistanceType
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string Name { get; set; }

        public string ShortName { get; set; }

        public string MinorName { get; set; }

        /// <summary>
        /// Not a column: uppercases Name and appends ShortName in brackets, so "mile" and "mi" give
        /// "MILE (mi)".
        /// </summary>
        [Ignore]
        public string DistanceTypeName => Name.ToUpper() + " (" + ShortName + ")";
    }
}
