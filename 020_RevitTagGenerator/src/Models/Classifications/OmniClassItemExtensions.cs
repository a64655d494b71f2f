using System.Collections.Generic;
using System.Linq;
using CsvHelper.Configuration;

namespace RevitTagGenerator.Models.Classifications
{
    public static class OmniClassItemExtensions
    {
        /// <summary>
        /// One item per line. An empty list gives an empty string.
        /// </summary>
        public static string ToText(this List<OmniClassItem> items)
        {
            return string.Join(System.Environment.NewLine, items.Select(i => i.ToString()));
        }
    }

    /// <summary>
    /// Maps column indices to the properties of OmniClassItem when building using CsvHelper.
    /// </summary>
    public sealed class OmniClassItemMap : ClassMap<OmniClassItem>
    {
        public OmniClassItemMap()
        {
            // Columns go from 0 up.
            Map(m => m.Id).Index(0);
            Map(m => m.Name).Index(1);
            Map(m => m.Level).Index(2);
            // Category falls back to -1 when its field is empty, so rows without a category still
            // load.
            Map(m => m.Category).Index(3).Default(-1);
        }
    }
}
