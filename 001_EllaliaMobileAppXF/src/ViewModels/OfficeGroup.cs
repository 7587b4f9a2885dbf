/*
 * Holds a list of office records together with a display name; the group itself is the list, and
 * its text form is that name.
 */
using Ellalia.Mobile.AppXF.Models;
using System.Collections.Generic;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class OfficeGroup : List<EllaliaOfficesDto>
    {
        public string Name { get; private set; }

        public OfficeGroup(string name, List<EllaliaOfficesDto> offices)
            : base(offices) 
        {
            Name = name;
        }

        public override string ToString()
        {
            return Name;
        }

    }
}
