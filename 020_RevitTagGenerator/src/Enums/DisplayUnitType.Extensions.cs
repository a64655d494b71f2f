/*
 * Maps display unit types to and from catalog codes, unit types, parameter types and unit symbol
 * types, using the class's lookup tables keyed by display unit. Forward lookups are single
 * dictionary reads. Reverse lookups scan every entry and keep the keys whose value matches or
 * whose list holds the value. Failed reverse lookups return false with DUT_UNDEFINED or an empty
 * list.
 */
using System.Collections.Generic;
using System.Linq;

namespace RevitTagGenerator.Enums
{
    public static partial class DisplayUnitTypeExtensions
    {
        public static bool TryGetCatalogString(this DisplayUnitType displayUnitType, out string catalogString)
            => _dutToCatalog.TryGetValue(displayUnitType, out catalogString);

        public static bool TryGetFromCatalogString(this string catalogString, out DisplayUnitType displayUnitType)
        {
            // Stored catalog codes and the input are both upper-cased before matching, so lookup
            // ignores the caller's case; a null string throws here. If several units share a code,
            // the first one enumerated wins.
            var us = _dutToCatalog?.Where(u => u.Value.ToUpperInvariant().Equals(catalogString.ToUpperInvariant())).Select(x => x.Key).ToList();
            var result = us != null && us.Any();
            displayUnitType = result ? us.FirstOrDefault() : DisplayUnitType.DUT_UNDEFINED;
            return result;
        }

        public static bool TryGetUnitType(this DisplayUnitType displayUnitType, out List<UnitType> unitType)
            => _dutToUnitType.TryGetValue(displayUnitType, out unitType);

        public static bool TryGetDisplayForUnitType(this UnitType unitType, out List<DisplayUnitType> displayUnitTypes)
        {
            // One display unit can list several unit types, so every matching key is collected;
            // with no match the result is an empty list, not null.
            displayUnitTypes = _dutToUnitType.Where(dut => dut.Value.Contains(unitType))
                .Select(dut => dut.Key).ToList();
            return displayUnitTypes.Any();
        }

        public static bool TryGetDisplayForParameterType(this ParameterType parameterType, out List<DisplayUnitType> displayUnitTypes)
        {
            // Same reverse scan as the unit-type version, but over the parameter-type table.
            displayUnitTypes = _dutToParameterType.Where(dut => dut.Value.Contains(parameterType))
                .Select(dut => dut.Key).ToList();
            return displayUnitTypes.Any();
        }

        public static bool TryGetUnitSymbolType(this DisplayUnitType displayUnitType, out List<UnitSymbolType> unitSymbolType)
            => _dutToUnitSymType.TryGetValue(displayUnitType, out unitSymbolType);

        public static bool TryGetFromUnitSymbol(this string unitSymbol, out DisplayUnitType displayUnitType)
        {
            // The out value must be set before the short-circuit below, so a failed symbol parse
            // returns false with DUT_UNDEFINED.
            displayUnitType = DisplayUnitType.DUT_UNDEFINED;
            return unitSymbol.TryGetFromSymbol(out var unitSymbolType) && TryGetFromUnitSymbol(unitSymbolType, out displayUnitType);
        }

        public static bool TryGetFromUnitSymbol(this UnitSymbolType unitSymbolType, out DisplayUnitType displayUnitType)
        {
            var result = _dutToUnitSymType.Where(x => x.Value.Contains(unitSymbolType)).ToArray();
            // When several display units share the symbol, the first in dictionary enumeration
            // order is chosen.
            displayUnitType = result.Any() ? result.First().Key : DisplayUnitType.DUT_UNDEFINED;
            return result.Any();
        }
    }
}
