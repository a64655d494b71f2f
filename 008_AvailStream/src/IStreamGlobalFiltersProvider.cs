/*
 * Reads and saves global exclusion filters scoped to one account Guid, one filter per save.
 */
using System;
using System.Collections.Generic;
using AVAIL.Infrastructure.Interfaces;

namespace Avail.Stream
{
    public interface IStreamGlobalFiltersProvider
    {
        IEnumerable<IGlobalExclusionFilter> GetGlobalFilters(Guid accountId);

        void SaveGlobalFilter(Guid accountId,
            IGlobalExclusionFilter filter);
    }
}
