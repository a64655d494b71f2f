using System.Collections.Generic;
using Avail.UI.Models;

namespace Avail.UI.Helpers
{
    /// <summary>
    /// The entries of the "created by" filter box; the first one shows everything.
    /// </summary>
    public class CreatedByFilterHelper
    {
        public List<CreatedByFilter> CreatedByFilters { get; } = new List<CreatedByFilter>
        {
            new CreatedByFilter("Created by anyone", CreatorEnum.None),
            new CreatedByFilter("Created by me", CreatorEnum.CurrentUser),
            new CreatedByFilter("Created by others", CreatorEnum.OtherUsers)
        };
    }
}
