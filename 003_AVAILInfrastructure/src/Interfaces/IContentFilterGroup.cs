using System.Collections.Generic;

namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// A group of index filters applied together.
    /// </summary>
    public interface IContentFilterGroup
    {
        /// <summary>
        /// Filters in the order they are applied, since each one names how it joins the one before
        /// it.
        /// </summary>
        List<IIndexFilter> Filters { get; set; }
    }
}
