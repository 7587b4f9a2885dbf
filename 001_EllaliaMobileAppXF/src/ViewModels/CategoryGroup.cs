/*
 * Holds categories under a group name, as a list that reports that name through ToString.
 */
using System.Collections.Generic;
using Ellalia.Mobile.AppXF.Models;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class CategoryGroup : List<VELLELORCategory>
    {
        public string Name { get; private set; }

        /// <summary>
        /// The base constructor copies the categories, so later changes to the passed list aren't
        /// seen here; null throws.
        /// </summary>
        public CategoryGroup(string name, List<VELLELORCategory> categories) : base(categories)
        {
            Name = name;
        }
        public override string ToString()
        {
            return Name;
        }
    }
}
