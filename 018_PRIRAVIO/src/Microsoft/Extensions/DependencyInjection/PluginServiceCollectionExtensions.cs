using AVAIL.Elements.Implementations;
using AVAIL.Elements.SDK;
using Avail.Plugin;
using Avail.RevitPlugin.UI.DataAccess;
using Avail.RevitPlugin.UI.DataAccess.Clients;
using Avail.RevitPlugin.UI.DataAccess.Interfaces;
using Avail.RevitPlugin.UI.Presenters;
using Avail.RevitPlugin.UI.Services;
using Hydrogen.Net.Services;

namespace Microsoft.Extensions.DependencyInjection;

public static class PluginServiceCollectionExtensions
{
    /// <summary>
    /// The plug-in's services and presenters. The element communicator only writes the project's
    /// element files for the desktop app; it is not started here, since the plug-in reads none.
    /// </summary>
    public static IServiceCollection AddPriravioUI(this IServiceCollection services)
    {
        services.AddSingleton<AVAIL.Infrastructure.Interfaces.IErrorCodeMapService, ErrorCodeMapService>();

        services.AddSingleton<AVAIL.Infrastructure.Interfaces.IAnalyticsService, PluginAnalyticsService>();
        services.AddSingleton<Avail.RevitPlugin.UI.Interfaces.IPluginService, PluginService>();

        services.AddSingleton<AddinService>();
        services.AddSingleton<AVAIL.Infrastructure.Interfaces.IAddinService>(provider => provider.GetRequiredService<AddinService>());
        services.AddSingleton<IAddinRegisterService>(provider => provider.GetRequiredService<AddinService>());

        services.AddSingleton<IElementCommunicator>(provider => new ElementCommunicator(new BinaryFileStorage()));
        services.AddSingleton<IRevitDocumentClient, RevitDocumentClient>();
        services.AddSingleton<IRecentViewsManager, RecentViewsManager>();

        services.AddSingleton<ContentModeListPresenter>();
        services.AddSingleton<ContentPresenter>();
        services.AddSingleton<ProjectNavigatorPresenter>();

        return services;
    }
}
