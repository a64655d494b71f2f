using System;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;

namespace AVAIL.Infrastructure.Modularity
{
    /// <summary>
    /// Initializes the catalog's modules: those available at start on Run, the others on request.
    /// </summary>
    public class ModuleManager : IModuleManager
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail");

        private readonly IModuleCatalog _moduleCatalog;
        private readonly IModuleInitializer _moduleInitializer;

        public ModuleManager(IModuleInitializer moduleInitializer, IModuleCatalog moduleCatalog)
        {
            _moduleInitializer = moduleInitializer;
            _moduleCatalog = moduleCatalog;
        }

        public IEnumerable<IModuleInfo> Modules => _moduleCatalog.Modules;

        public event EventHandler<ModuleDownloadProgressChangedEventArgs> ModuleDownloadProgressChanged;

        public event EventHandler<LoadModuleCompletedEventArgs> LoadModuleCompleted;

        public void Run()
        {
            _moduleCatalog.Initialize();
            LoadModules(Modules.Where(m => m.InitializationMode == InitializationMode.WhenAvailable));
        }

        public void LoadModule(string moduleName)
        {
            var modules = Modules.Where(m => m.ModuleName == moduleName).ToList();
            if (modules.Count != 1)
            {
                throw new InvalidOperationException("Module not found or not unique: " + moduleName);
            }
            LoadModules(modules);
        }

        /// <summary>
        /// A module that fails is logged and reported, and the others still load.
        /// </summary>
        private void LoadModules(IEnumerable<IModuleInfo> modules)
        {
            foreach (var module in _moduleCatalog.CompleteListWithDependencies(modules).Where(m => m.State == ModuleState.NotStarted))
            {
                Exception error = null;
                try
                {
                    module.State = ModuleState.ReadyForInitialization;
                    _moduleInitializer.Initialize(module);
                }
                catch (Exception e)
                {
                    error = e;
                    LOG.Error("Failed to initialize module " + module.ModuleName, e);
                }
                LoadModuleCompleted?.Invoke(this, new LoadModuleCompletedEventArgs(module, error));
            }
        }
    }
}
