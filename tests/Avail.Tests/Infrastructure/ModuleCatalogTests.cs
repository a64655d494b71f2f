using System;
using System.IO;
using System.Linq;
using Avail.Plugin;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Modularity;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Avail.Tests.Infrastructure
{
    [Module(ModuleName = "FolderModule")]
    public class FolderModule : IModule
    {
        public static int Initialized;

        public FolderModule(IAddinRegisterService registerService)
        {
            Assert.NotNull(registerService);
        }

        public void Initialize()
        {
            Initialized++;
        }
    }

    public class ModuleCatalogTests
    {
        [Fact]
        public void ModulesInAddinSubfoldersAreFoundAndInitializedWithServices()
        {
            var root = Path.Combine(Path.GetTempPath(), "addins-" + Guid.NewGuid());
            var sub = Directory.CreateDirectory(Path.Combine(root, "FolderAddin")).FullName;
            var testAssembly = typeof(FolderModule).Assembly.Location;
            File.Copy(testAssembly, Path.Combine(sub, Path.GetFileName(testAssembly)));
            try
            {
                var catalog = new DirectorySubPathModuleCatalog { ModulePath = root };
                var services = new ServiceCollection();
                services.AddSingleton<IModuleCatalog>(catalog);
                services.AddSingleton<IAddinRegisterService>(new RegisterService());
                services.AddSingleton<IModuleInitializer, ModuleInitializer>();
                services.AddSingleton<IModuleManager, ModuleManager>();
                var manager = services.BuildServiceProvider().GetService<IModuleManager>();
                FolderModule.Initialized = 0;

                manager.Run();

                var module = Assert.Single(manager.Modules, m => m.ModuleName == "FolderModule");
                Assert.Equal(ModuleState.Initialized, module.State);
                Assert.Equal(1, FolderModule.Initialized);
                Assert.DoesNotContain(manager.Modules, m => m.ModuleName == nameof(ModuleCatalogTests));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        private class RegisterService : IAddinRegisterService
        {
            public void Register(ITagGenerator tagGenerator, string contentExpression) { }
            public void Register(IDragHandler dragHandler, string fileType) { }
            public void Register(ILoadHandler handler, string fileType) { }
            public void Register(IDownloadHandler downloadHandler, string fileType) { }
            public void Register(IThumbnailVirtualizer handler, string fileType) { }
        }
    }
}
