using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Avail.Plugin;

namespace AVAIL.Infrastructure.Modularity
{
    /// <summary>
    /// A module catalog that finds the module types (implementations of IModule) in the
    /// assemblies of a folder. Modules added by hand stay beside those found.
    /// </summary>
    public class DirectoryModuleCatalog : IModuleCatalog
    {
        private readonly List<IModuleInfo> _modules = new List<IModuleInfo>();
        private bool _isLoaded;

        public string ModulePath { get; set; }

        public IEnumerable<IModuleInfo> Modules => _modules;

        public void Initialize()
        {
            if (_isLoaded)
            {
                return;
            }
            _isLoaded = true;
            if (!string.IsNullOrEmpty(ModulePath) && Directory.Exists(ModulePath))
            {
                InnerLoad();
            }
        }

        /// <summary>
        /// Loads the modules of the assemblies directly in ModulePath.
        /// </summary>
        protected virtual void InnerLoad()
        {
            foreach (var file in Directory.GetFiles(ModulePath, "*.dll"))
            {
                var assembly = Assembly.LoadFrom(file);
                foreach (var type in GetLoadableTypes(assembly).Where(IsModuleType))
                {
                    if (_modules.Any(m => m.ModuleType == type.AssemblyQualifiedName))
                    {
                        continue;
                    }
                    var attribute = type.GetCustomAttribute<ModuleAttribute>();
                    AddModule(new ModuleInfo
                    {
                        ModuleName = attribute?.ModuleName ?? type.Name,
                        ModuleType = type.AssemblyQualifiedName,
                        Ref = new Uri(file).AbsoluteUri,
                        InitializationMode = InitializationMode.WhenAvailable
                    });
                }
            }
        }

        public IModuleCatalog AddModule(IModuleInfo moduleInfo)
        {
            _modules.Add(moduleInfo);
            return this;
        }

        public IEnumerable<IModuleInfo> GetDependentModules(IModuleInfo moduleInfo)
        {
            return _modules.Where(m => moduleInfo.DependsOn != null && moduleInfo.DependsOn.Contains(m.ModuleName));
        }

        /// <summary>
        /// Orders the result so that each module comes after the modules it depends on.
        /// </summary>
        public IEnumerable<IModuleInfo> CompleteListWithDependencies(IEnumerable<IModuleInfo> modules)
        {
            var result = new List<IModuleInfo>();
            foreach (var module in modules)
            {
                AddWithDependencies(module, result, new HashSet<IModuleInfo>());
            }
            return result;
        }

        private void AddWithDependencies(IModuleInfo module, List<IModuleInfo> result, HashSet<IModuleInfo> visiting)
        {
            if (result.Contains(module))
            {
                return;
            }
            if (!visiting.Add(module))
            {
                throw new InvalidOperationException("Cyclic module dependency at " + module.ModuleName);
            }
            foreach (var dependency in GetDependentModules(module))
            {
                AddWithDependencies(dependency, result, visiting);
            }
            result.Add(module);
        }

        private static bool IsModuleType(Type type)
        {
            return type.IsClass && !type.IsAbstract && typeof(IModule).IsAssignableFrom(type);
        }

        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
