/*
 * Exposes catalog items as a mutable list.
 */
using System.Collections.Generic;

namespace AVAIL.Infrastructure
{
    public interface IModuleGroupsCatalog
    {
        List<IModuleCatalogItem> Items { get; }
    }
}
