/*
 * Carries a family type's name and format as plain settable properties, defaulting to an embedded,
 * unnamed type.
 */
namespace Avail.RevitPlugin.UI.Utils {
    public class FamilyTypeDto {
        public FamilyTypeFormat FamilyTypeFormat { get; set; }
        public string Name { get; set; }

        public FamilyTypeDto() {
            FamilyTypeFormat = FamilyTypeFormat.Embedded;
            Name = string.Empty;
        }

        /// <summary>
        /// Stores both arguments as given, so a null name is kept as null.
        /// </summary>
        public FamilyTypeDto(string name, FamilyTypeFormat format)
        {
            Name = name;
            FamilyTypeFormat = format;
        }
    }
}
