/*
 * Describes one module: its name, type, reference, the names of the modules it depends on, its
 * initialization mode and its loading state.
 */
using System.Collections.ObjectModel;

namespace AVAIL.Infrastructure
{
    public interface IModuleInfo : IModuleCatalogItem
    {
        Collection<string> DependsOn { get; set; }

        InitializationMode InitializationMode { get; set; }

        string ModuleName { get; set; }

        string ModuleType { get; set; }

        string Ref { get; set; }

        ModuleState State { get; set; }
    }
}
