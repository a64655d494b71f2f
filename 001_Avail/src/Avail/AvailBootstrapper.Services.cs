using System;
using System.Linq;
using System.Reflection;
using Avail.Plugin;
using Avail.Stream;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using CommonServiceLocator;
using Hydrogen.Net.Services;
using Microsoft.Extensions.DependencyInjection;

namespace Avail
{
    internal partial class AvailBootstrapper
    {
        /// <summary>
        /// Registers the service locator, the module catalog, the add-in service, the web services,
        /// the UI (AddAvailUI) and every module of the catalog, then builds the provider.
        /// </summary>
        protected void ConfigureServices()
        {
            var services = new ServiceCollection();

            services.AddSingleton<IServiceLocator>(provider => new AvailServiceLocator(provider));

            // The add-in service is one object behind both of its interfaces; add-in modules
            // register their handlers on it.
            services.AddSingleton(provider => new AddinService { PluginService = provider.GetRequiredService<IPluginService>() });
            services.AddSingleton<IAddinService>(provider => provider.GetRequiredService<AddinService>());
            services.AddSingleton<IAddinRegisterService>(provider => provider.GetRequiredService<AddinService>());

            services.AddSingleton<ILoginService, LoginService>();
            services.AddSingleton<IAuthorizationService, AuthorizationService>();
            services.AddSingleton<IAnalyticsService, AnalyticsService>();
            services.AddSingleton<ISettingsService, SettingsService>();
            services.AddSingleton<ILinkService, LinkService>();
            services.AddSingleton<ILinkNavigationService, LinkNavigationService>();
            services.AddSingleton<IChannelService, ChannelService>();
            services.AddSingleton<IChannelGroupService, ChannelGroupService>();
            services.AddSingleton<IKeyCardsService, KeyCardsService>();
            services.AddSingleton<IAddinApplicationService, AddinApplicationService>();
            services.AddSingleton<IAccountService, AccountService>();
            services.AddSingleton<IContentService, ContentService>();
            services.AddSingleton<IParameterService, ParameterService>();
            services.AddSingleton<IRecentSearchesService, RecentSearchesService>();
            services.AddSingleton<IDownloadService, DownloadService>();
            services.AddSingleton<IPaletteService, PaletteService>();
            services.AddSingleton<ICloudService, CloudService>();
            services.AddSingleton<IIndexContentService, IndexContentService>();
            services.AddSingleton<IDynamicPathService, DynamicPathService>();
            services.AddSingleton<IElementService, ElementService>();
            services.AddSingleton<IStreamService, StreamService>();

            services.AddAvailUI();

            // Every module of the catalog (UI.ModuleEntry and the add-ins found in the add-in
            // folder) is created by the provider; InitializeModules initializes them.
            var moduleCatalog = ConfigureModuleCatalog(services);
            moduleCatalog.Initialize();
            services.AddSingleton(moduleCatalog);
            foreach (var moduleInfo in moduleCatalog.CompleteListWithDependencies(moduleCatalog.Modules))
            {
                // Add-in assemblies were loaded from their folder, so their names are matched among
                // the loaded assemblies first.
                var moduleType = Type.GetType(moduleInfo.ModuleType,
                    name => AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.FullName == name.FullName) ?? Assembly.Load(name),
                    null);
                if (moduleType == null)
                {
                    LOG.Error("Module type not found: " + moduleInfo.ModuleType);
                    continue;
                }
                services.AddSingleton(typeof(Plugin.IModule), moduleType);
            }

            _serviceProvider = services.BuildServiceProvider();
            ServiceLocator.SetLocatorProvider(Locator);
        }
    }
}
