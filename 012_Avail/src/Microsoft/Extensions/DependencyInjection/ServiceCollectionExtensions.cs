/*
 * Registers the UI's error-code and plugin services and all its presenters with a Microsoft
 * dependency-injection container. It is an extension method on IServiceCollection, so the host can
 * chain it into its own service setup. Registration only records each type; the container builds
 * instances later when they are resolved.
 */
using Avail.UI.Services;
using Avail.UI.Helpers;
using Avail.UI.Presenters;
using Hydrogen.Net.Services;

namespace Microsoft.Extensions.DependencyInjection;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddAvailUI(this IServiceCollection services)
    {
        // Consumers ask for the AVAIL.Infrastructure interface and receive the implementation
        // named here.
        services.AddSingleton<AVAIL.Infrastructure.Interfaces.IErrorCodeMapService, ErrorCodeMapService>();

        services.AddSingleton<AVAIL.Infrastructure.Interfaces.IPluginService, PluginService>();

        // Singletons: one instance serves every request for the container's lifetime, so any state
        // a presenter holds is shared wherever it is injected.
        services.AddSingleton<MainWindowPresenter>();
        services.AddSingleton<LoginPresenter>();
        services.AddSingleton<BrowseChannelsPresenter>();
        services.AddSingleton<ChannelDetailsPresenter>();
        services.AddSingleton<ChannelPresenter>();
        services.AddSingleton<CrossChannelPresenter>();
        services.AddSingleton<MainChannelsPresenter>();
        services.AddSingleton<SearchResultsPresenter>();
        services.AddSingleton<CommentsPresenter>();
        services.AddSingleton<ContentDetailsPresenter>();
        services.AddSingleton<ContentPreviewPresenter>();
        services.AddSingleton<StatusBarPresenter>();
        services.AddSingleton<DetailsPresenter>();
        services.AddSingleton<DownloadsPanelPresenter>();
        services.AddSingleton<StreamCreatePresenter>();
        services.AddSingleton<StreamDefinitionDetailsPresenter>();
        services.AddSingleton<StreamMainPresenter>();
        services.AddSingleton<ChannelGroupDetailsPresenter>();
        services.AddSingleton<CloudPresenter>();
        services.AddSingleton<IndexPresenter>();
        services.AddSingleton<SearchPresenter>();
        services.AddSingleton<SharePresenter>();
        services.AddSingleton<TagPresenter>();
        services.AddSingleton<PalettesPresenter>();
        services.AddSingleton<RelatedContentPresenter>();
        services.AddSingleton<ManagePortalPresenter>();

        // Transient: each resolution creates a new instance, so its state starts empty every time.
        services.AddTransient<ManageApplicationMappingsPresenter>();
        services.AddTransient<TagEditorPresenter>();
        services.AddTransient<CreateChannelPresenter>();
        services.AddTransient<AddToLibraryPresenter>();
        services.AddTransient<AddContentToPresenter>();
        services.AddTransient<PaletteUserManagementPresenter>();
        services.AddTransient<RequestAccessPresenter>();

        // Returning the same collection allows further calls to be chained.
        return services;
    }
}
