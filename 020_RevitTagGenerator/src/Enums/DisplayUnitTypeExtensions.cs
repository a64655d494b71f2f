using System.Collections.Generic;

namespace RevitTagGenerator.Enums
{
    public static partial class DisplayUnitTypeExtensions
    {
        #region '=== Local Dictionaries ==='
        // Map DUTs to CSV Unit Catalog names.  
        //For instance, DUT_MILLIMETERS describes a specific precision and units of the CSV line item represented in UNITNAMES.CSV as "Length in mm"
        private static readonly Dictionary<DisplayUnitType, string> _dutToCatalog = new Dictionary<DisplayUnitType, string>
        {
            { DisplayUnitType.DUT_ACCELERATION_METERS_PER_SECOND_SQUARED, "Acceleration in m/s²" },
            { DisplayUnitType.DUT_MILLIMETERS, "Length in mm" },
            { DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES, "Length in feet and fractional inches (rounded)" },
            { DisplayUnitType.DUT_DECIMAL_FEET, "Length in decimal feet (rounded)" }
        };

        /// <summary>
        /// Maps display unit types to the applicable unit types.
        /// </summary>
        private static readonly Dictionary<DisplayUnitType, List<UnitType>> _dutToUnitType = new Dictionary<DisplayUnitType, List<UnitType>> {
            {
                DisplayUnitType.DUT_ANGLE,
                new List<UnitType>{   
                    UnitType.UT_Rotation_Angle,
                    UnitType.UT_AngleRotation,
                    UnitType.UT_Stationing,
                    UnitType.UT_Pipe_DN,
                    UnitType.UT_DecimalDegrees
                }
            }
        };

        /// <summary>
        /// Being static readonly, this field can only be assigned in a static initializer or static
        /// constructor of this class. It has no initializer here, so it is null until assigned, and
        /// a lookup on it before then throws.
        /// </summary>
        private static readonly Dictionary<DisplayUnitType, List<UnitSymbolType>> _dutToUnitSymType;

        /// <summary>
        /// The same holds here: it is null until a static constructor assigns it, and readonly
        /// keeps it from being reassigned afterward. The list it holds can still be changed,
        /// though.
        /// </summary>
        private static readonly Dictionary<DisplayUnitType, List<ParameterType>> _dutToParameterType;

        #endregion
    }
}
