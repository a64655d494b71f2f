/*
 * Read-only set of index filters with a group-level type, linked to the preceding group through a
 * settable association.
 */
using System.Collections.Generic;

namespace AVAIL.Infrastructure.Interfaces
{
    public interface IContentFilterGroup
    {
        IEnumerable<IIndexFilter> Filters { get; }

        FilterAssociation PreviousGroupAssociation { get; set; }

        FilterType Type { get; }

        bool IsEmpty { get; }
    }
}
