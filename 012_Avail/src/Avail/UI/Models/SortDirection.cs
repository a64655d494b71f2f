using System.ComponentModel;

namespace Avail.UI.Models
{
    /// <summary>
    /// One direction a sort option offers, with the text the sort box shows for it.
    /// </summary>
    public class SortDirection
    {
        public SortDirection(string description, ListSortDirection direction)
        {
            Description = description;
            Direction = direction;
        }

        public string Description { get; }

        public ListSortDirection Direction { get; }

        public override string ToString() => Description;
    }
}
