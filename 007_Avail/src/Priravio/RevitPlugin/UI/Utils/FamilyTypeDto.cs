/*
 * Holds a family type's name together with its FamilyTypeFormat; the parameterless constructor
 * defaults to Embedded with an empty name, while the other stores both arguments unchanged.
 */
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Enums;

namespace Avail.RevitPlugin.UI.Utils
{
    public class FamilyTypeDto
    {
        public FamilyTypeFormat FamilyTypeFormat { get; set; }
        public string Name { get; set; }

        public FamilyTypeDto()
        {
            FamilyTypeFormat = FamilyTypeFormat.Embedded;
            Name = string.Empty;
        }

        public FamilyTypeDto(string name, FamilyTypeFormat format)
        {
            Name = name;
            FamilyTypeFormat = format;
        }
    }
}
