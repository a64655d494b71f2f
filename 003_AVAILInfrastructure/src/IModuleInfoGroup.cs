/*
 * A list of module descriptions, usable as either a generic or a non-generic list, with its own
 * initialization mode and reference.
 */
using System.Collections;
using System.Collections.Generic;

namespace AVAIL.Infrastructure
{
    public interface IModuleInfoGroup : IModuleCatalogItem, IList<IModuleInfo>, IList
    {
        InitializationMode InitializationMode { get; set; }

        string Ref { get; set; }
    }
}
