/*
 * A group of index filters that either includes or excludes, together with how it joins the group
 * before it.
 */
using AVAIL.Infrastructure.Interfaces;
using System.Collections.Generic;

namespace AVAIL.Infrastructure
{
    public interface IContentFilterGroup
    {
        IEnumerable<IIndexFilter> Filters { get; }

        FilterAssociation PreviousGroupAssociation { get; set; }

        FilterType Type { get; }

        bool IsEmpty { get; }
    }
}
