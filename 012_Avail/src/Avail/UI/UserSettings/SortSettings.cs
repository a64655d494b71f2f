/*
 * Holds a sort field name and direction, which default to "Name" and Ascending.
 */
using System.ComponentModel;

namespace Avail.UI.UserSettings
{
    public class SortSettings
    {
        public string SortDescription { get; set; }

        public ListSortDirection SortDirection { get; set; }

        public SortSettings()
        {
            SortDescription = "Name";
            SortDirection = ListSortDirection.Ascending;
        }
    }
}
