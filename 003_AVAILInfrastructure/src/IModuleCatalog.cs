/*
 * Holds module descriptions, adds them through a chainable AddModule, and answers dependency
 * queries for one module or a list of modules.
 */
using System.Collections.Generic;

namespace AVAIL.Infrastructure
{
    public interface IModuleCatalog
    {
        IEnumerable<IModuleInfo> Modules { get; }

        IEnumerable<IModuleInfo> GetDependentModules(IModuleInfo moduleInfo);

        IEnumerable<IModuleInfo> CompleteListWithDependencies(IEnumerable<IModuleInfo> modules);

        void Initialize();

        IModuleCatalog AddModule(IModuleInfo moduleInfo);
    }
}
