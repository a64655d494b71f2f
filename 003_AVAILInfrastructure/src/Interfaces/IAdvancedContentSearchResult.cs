/*
 * A content search result that also carries its tag values as parameters.
 */
using System.Collections.Generic;

namespace AVAIL.Infrastructure.Interfaces
{
    public interface IAdvancedContentSearchResult : IContentSearchResult
    {
        IList<IParameter> TagValues { get; }
    }
}
