using System;
using System.Reflection;
using Avail.Plugin;
using Microsoft.Extensions.DependencyInjection;

namespace AVAIL.Infrastructure.Modularity
{
    /// <summary>
    /// Creates a module through the service provider, so its constructor gets the registered
    /// services, and initializes it.
    /// </summary>
    public class ModuleInitializer : IModuleInitializer
    {
        private readonly IServiceProvider _serviceProvider;

        public ModuleInitializer(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public void Initialize(IModuleInfo moduleInfo)
        {
            var type = Type.GetType(moduleInfo.ModuleType);
            if (type == null && !string.IsNullOrEmpty(moduleInfo.Ref))
            {
                var assembly = Assembly.LoadFrom(new Uri(moduleInfo.Ref).LocalPath);
                type = assembly.GetType(moduleInfo.ModuleType.Split(',')[0].Trim(), true);
            }
            if (type == null)
            {
                throw new TypeLoadException("Module type not found: " + moduleInfo.ModuleType);
            }

            moduleInfo.State = ModuleState.Initializing;
            var module = (IModule)ActivatorUtilities.CreateInstance(_serviceProvider, type);
            module.Initialize();
            moduleInfo.State = ModuleState.Initialized;
        }
    }
}
