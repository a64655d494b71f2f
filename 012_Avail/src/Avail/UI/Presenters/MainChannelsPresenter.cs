using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Avail.UI.Commands;
using Avail.UI.UserSettings;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Hydrogen.Net.Core.Authorization;
using Hydrogen.Net.Core.Events;
using static Hydrogen.Net.Core.Events.NavigationEvents;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// The channels area of the main window: the search bar, the main region (home, a channel,
    /// search results, the marketplace, streams, palettes) and the side panel with its items.
    /// </summary>
    public class MainChannelsPresenter : PresenterBase<MainChannelsView, ChannelsViewModel>
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly IServiceProvider _serviceProvider;
        private readonly IChannelService _channelService;
        private readonly IContentService _contentService;
        private readonly SearchPresenter _searchPresenter;
        private readonly CrossChannelPresenter _crossChannelPresenter;
        private readonly ChannelPresenter _channelPresenter;
        private readonly SearchResultsPresenter _searchResultsPresenter;
        private readonly ILinkNavigationService _linkNavigationService;
        private readonly IElementService _elementService;
        private readonly IAuthorizationService _authorizationService;
        private bool _elementSyncStarted;

        private ICommand _homeCommand;
        private ICommand _channelSelectionCommand;
        private ICommand _searchCommand;
        private ICommand _recentSearchCommand;
        private ICommand _searchChannelGroupCommand;
        private ICommand _searchAddinCommand;
        private ICommand _clearSearchCommand;
        private ICommand _streamTabSelected;
        private ICommand _palettesHomeCommand;
        private ICommand _createChannelCommand;
        private ICommand _navigationPanelToggleCommand;
        private ICommand _sidePanelViewModeChangeCommand;

        public SidePanelPresenter SidePanelPresenter { get; private set; }

        public MainChannelsPresenter(IErrorCodeMapService errorCodeMapService, IServiceScopeFactory serviceScopeFactory, IServiceProvider serviceProvider, ILoginService loginService, IChannelService channelService, IContentService contentService, ILinkNavigationService linkNavigationService, IElementService elementService, IAuthorizationService authorizationService,
            SearchPresenter searchPresenter, CrossChannelPresenter crossChannelPresenter, ChannelPresenter channelPresenter, SearchResultsPresenter searchResultsPresenter) : base(errorCodeMapService)
        {
            _serviceScopeFactory = serviceScopeFactory;
            _serviceProvider = serviceProvider;
            _channelService = channelService;
            _contentService = contentService;
            _searchPresenter = searchPresenter;
            _crossChannelPresenter = crossChannelPresenter;
            _channelPresenter = channelPresenter;
            _searchResultsPresenter = searchResultsPresenter;
            _linkNavigationService = linkNavigationService;
            _elementService = elementService;
            _authorizationService = authorizationService;
            OnInitialize();

            // The side panel view is part of this view; its presenter is made here with it.
            SidePanelPresenter = new SidePanelPresenter(View.SidePanelView, new SidePanelViewModel(), loginService, serviceScopeFactory);
            SidePanelPresenter.AddDownloadsPanel();
            SidePanelPresenter.AddDetails(serviceScopeFactory);
            SidePanelPresenter.AddTagEditor();
            SidePanelPresenter.AddComments();
            SidePanelPresenter.AddRelatedContent();
            SidePanelPresenter.AddContentPreview();
            SidePanelPresenter.AddStreamDefinitionDetails();

            View.SearchBarRegion.Content = _searchPresenter.View;
            ShowHome();
        }

        public override void RegisterCommands()
        {
            MainChannelsCommand.HomeCommand.Register(_homeCommand = new RelayCommand(ShowHome));
            MainChannelsCommand.ChannelSelectionCommand.Register(_channelSelectionCommand = new RelayCommand<ChannelViewModel>(OnChannelSelection));
            MainChannelsCommand.SearchCommand.Register(_searchCommand = new RelayCommand<SearchItem>(OnSearch));
            MainChannelsCommand.RecentSearchCommand.Register(_recentSearchCommand = new RelayCommand<SearchItem>(OnSearch));
            MainChannelsCommand.SearchChannelGroupCommand.Register(_searchChannelGroupCommand = new RelayCommand<SearchItem>(OnSearch));
            MainChannelsCommand.SearchAddinCommand.Register(_searchAddinCommand = new RelayCommand<SearchItem>(OnSearch));
            MainChannelsCommand.ClearSearchCommand.Register(_clearSearchCommand = new RelayCommand(ShowHome));
            MainChannelsCommand.StreamTabSelected.Register(_streamTabSelected = new RelayCommand(OnStreamTabSelected));
            MainChannelsCommand.PalettesHomeCommand.Register(_palettesHomeCommand = new RelayCommand(OnPalettesHome));
            MainChannelsCommand.CreateChannelCommand.Register(_createChannelCommand = new RelayCommand(OnCreateChannel));
            MainChannelsCommand.NavigationPanelToggleCommand.Register(_navigationPanelToggleCommand = new RelayCommand<bool>(UserSettingsHelper.SaveNavigationPanelState));
            MainChannelsCommand.SidePanelViewModeChangeCommand.Register(_sidePanelViewModeChangeCommand = new RelayCommand<SidePanelViewMode>(OnSidePanelViewModeChange));
        }

        public override void UnregisterCommands()
        {
            MainChannelsCommand.HomeCommand.Unregister(_homeCommand);
            MainChannelsCommand.ChannelSelectionCommand.Unregister(_channelSelectionCommand);
            MainChannelsCommand.SearchCommand.Unregister(_searchCommand);
            MainChannelsCommand.RecentSearchCommand.Unregister(_recentSearchCommand);
            MainChannelsCommand.SearchChannelGroupCommand.Unregister(_searchChannelGroupCommand);
            MainChannelsCommand.SearchAddinCommand.Unregister(_searchAddinCommand);
            MainChannelsCommand.ClearSearchCommand.Unregister(_clearSearchCommand);
            MainChannelsCommand.StreamTabSelected.Unregister(_streamTabSelected);
            MainChannelsCommand.PalettesHomeCommand.Unregister(_palettesHomeCommand);
            MainChannelsCommand.CreateChannelCommand.Unregister(_createChannelCommand);
            MainChannelsCommand.NavigationPanelToggleCommand.Unregister(_navigationPanelToggleCommand);
            MainChannelsCommand.SidePanelViewModeChangeCommand.Unregister(_sidePanelViewModeChangeCommand);
        }

        protected override void RegisterEvents()
        {
            EventAggregator.GetEvent<ChannelNavigationEvent>().Subscribe(ChannelNavigationHandler, ThreadOption.UIThread);
            EventAggregator.GetEvent<AuthenticationStatusChangeEvent>().Subscribe(AuthenticationStatusChangeHandler, ThreadOption.UIThread);
            EventAggregator.GetEvent<LinkNavigationEvent>().Subscribe(LinkNavigationHandler, ThreadOption.UIThread);
        }

        protected override void UnregisterEvents()
        {
            EventAggregator.GetEvent<ChannelNavigationEvent>().Unsubscribe(ChannelNavigationHandler);
            EventAggregator.GetEvent<AuthenticationStatusChangeEvent>().Unsubscribe(AuthenticationStatusChangeHandler);
            EventAggregator.GetEvent<LinkNavigationEvent>().Unsubscribe(LinkNavigationHandler);
        }

        private async void AuthenticationStatusChangeHandler(AuthenticationStatusChangeEventArgs args)
        {
            StartElementSync();
            await OpenStoredLink();
        }

        private async void LinkNavigationHandler()
        {
            await OpenStoredLink();
        }

        /// <summary>
        /// The projects the CAD plug-in publishes are passed on once a user is signed in; the
        /// bootstrapper stops the sync at shutdown.
        /// </summary>
        private void StartElementSync()
        {
            if (!_elementSyncStarted && Hydrogen.Net.Services.ApplicationContext.LocalCredentials.IsAuthenticated)
            {
                _elementSyncStarted = true;
                _elementService.Start();
            }
        }

        /// <summary>
        /// Opens the link the app was started with (or that a second start handed over): its
        /// channel, with its content selected when it names one, or a search for its query.
        /// Needs a signed-in user; a link is opened once.
        /// </summary>
        public async Task OpenStoredLink()
        {
            try
            {
                if (!Hydrogen.Net.Services.ApplicationContext.LocalCredentials.IsAuthenticated)
                {
                    return;
                }
                var link = await _linkNavigationService.Get();
                if (link == null)
                {
                    return;
                }
                if (Guid.TryParse(link.ChannelId, out var channelId))
                {
                    var channel = await OpenChannel(channelId);
                    if (channel != null && Guid.TryParse(link.ContentId, out var contentId))
                    {
                        var content = await _contentService.GetAsync(contentId);
                        EventAggregator.GetEvent<ContentEvents.SelectionChange>().Publish(new ContentEvents.ContentSelectionArgs(new List<IContent> { content }, channel));
                    }
                }
                else if (!string.IsNullOrEmpty(link.Query))
                {
                    OnSearch(new SearchItem(link.Query));
                }
            }
            catch (Exception e)
            {
                LOG.Error("Failed to open the link - ERROR ", e);
            }
        }

        private void ShowMain(object view, AVAIL.Infrastructure.MainRegionMode mode)
        {
            View.MainContentControl.Content = view;
            Hydrogen.Net.Services.ApplicationContext.MainRegionMode = mode;
            SidePanelPresenter?.SetPanelVisibility(mode);
        }

        private void ShowHome()
        {
            ShowMain(_crossChannelPresenter.View, AVAIL.Infrastructure.MainRegionMode.CrossChannel);
        }

        private async void OnChannelSelection(ChannelViewModel channel)
        {
            await SelectChannel(channel);
        }

        private async Task SelectChannel(ChannelViewModel channel)
        {
            if (channel == null)
            {
                return;
            }
            try
            {
                ShowMain(_channelPresenter.View, AVAIL.Infrastructure.MainRegionMode.TagBrowser);
                UserSettingsHelper.SaveRecentChannel(channel.Channel.Id);
                await _channelPresenter.OnSelectChannel(channel, null, CancellationToken.None);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        private async void ChannelNavigationHandler(Guid channelId)
        {
            try
            {
                await OpenChannel(channelId);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// Opens the channel with that id when there is one, and answers it (null when not).
        /// </summary>
        private async Task<IChannel> OpenChannel(Guid channelId)
        {
            var channel = await _channelService.GetChannelAsync(channelId);
            if (channel != null)
            {
                await SelectChannel(new ChannelViewModel(channel));
            }
            return channel;
        }

        private async void OnSearch(SearchItem item)
        {
            if (item == null)
            {
                return;
            }
            try
            {
                ShowMain(_searchResultsPresenter.View, AVAIL.Infrastructure.MainRegionMode.SearchResults);
                await _searchResultsPresenter.Search(item, CancellationToken.None);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        private async void OnStreamTabSelected()
        {
            try
            {
                var streamPresenter = _serviceProvider.GetRequiredService<StreamMainPresenter>();
                ShowMain(streamPresenter.View, AVAIL.Infrastructure.MainRegionMode.StreamDefinition);
                await streamPresenter.LoadStreams();
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// A full screen side panel hides the main window's header and its tab; any other mode
        /// shows them.
        /// </summary>
        private void OnSidePanelViewModeChange(SidePanelViewMode mode)
        {
            MainWindow.SetHeaderIsVisible(View, mode != SidePanelViewMode.FullScreen);
            MainWindow.SetHeaderTabIsVisible(View, mode != SidePanelViewMode.FullScreen);
        }

        private void OnPalettesHome()
        {
            var palettesPresenter = _serviceProvider.GetRequiredService<PalettesPresenter>();
            ShowMain(palettesPresenter.View, AVAIL.Infrastructure.MainRegionMode.Palettes);
        }

        /// <summary>
        /// On OK the channel is created from the dialog's name and description, and the lists are
        /// told of it.
        /// </summary>
        private async void OnCreateChannel()
        {
            try
            {
                // Creating a channel is authorized first; a refusal shows why (sign in, upgrade).
                var credentials = Hydrogen.Net.Services.ApplicationContext.LocalCredentials;
                var authResult = await _authorizationService.AuthorizeAsync(AuthorizeActivities.CreateChannel, new CreateChannelAuthArgs { Credentials = credentials });
                if (!authResult.Result)
                {
                    if (authResult.AlertType != AlertTypes.None)
                        new UpgradeAvailAlert(ErrorCodeMapService, authResult) { Owner = System.Windows.Application.Current.MainWindow }.ShowDialog();
                    return;
                }
                using var scope = _serviceScopeFactory.CreateScope();
                var createChannelPresenter = scope.ServiceProvider.GetRequiredService<CreateChannelPresenter>();
                if (createChannelPresenter.ShowDialog(System.Windows.Application.Current.MainWindow) == true)
                {
                    var channel = _channelService.ChannelFactory.CreateChannel(createChannelPresenter.ViewModel.Name, createChannelPresenter.ViewModel.Description, false, credentials.AvailUserId, credentials.Email);
                    if (await _channelService.CreateChannelAsync(channel))
                    {
                        EventAggregator.GetEvent<ChannelEvents.AddChannel>().Publish(channel);
                    }
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }
    }
}
