using System.Collections.Generic;

namespace Avail.UI.Models
{
    /// <summary>
    /// A way to sort a list: Description is the property name local lists sort by (and the key
    /// saved in the user settings), SearchFields are the fields a server search sorts by.
    /// </summary>
    public class SortOption
    {
        public SortOption(string displayName, string description, IEnumerable<string> searchFields, IEnumerable<SortDirection> directionOptions)
        {
            DisplayName = displayName;
            Description = description;
            SearchFields = new List<string>(searchFields);
            DirectionOptions = new List<SortDirection>(directionOptions);
        }

        public string DisplayName { get; }

        public string Description { get; }

        public IList<string> SearchFields { get; }

        public IList<SortDirection> DirectionOptions { get; }

        public override string ToString() => DisplayName;
    }
}
