/*
 * Presenter for a channel view and its selected-channel view model, holding the injected services
 * and the command fields the rest of the class works with. The constructor stores every dependency
 * and then calls OnInitialize. OnInitialize does its one-time setup only while IsInitialized is
 * false: it runs base setup and service setup, hooks path-check and sort-change events, stores the
 * drag handler and loads. A change of sort option triggers a full channel refresh. Aggregator
 * subscriptions made in RegisterEvents are removed one for one by UnregisterEvents, which the
 * application-exit handler calls after clearing the persisted search.
 */
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using Avail.UI.Interfaces;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using static Hydrogen.Net.Core.Events.ChannelEvents;
using static Hydrogen.Net.Core.Events.ContentEvents;
using static Hydrogen.Net.Core.Events.PublishEvents;
namespace Avail.UI.Presenters
{
	public partial class ChannelPresenter : PresenterBase<ChannelView, ChannelSelectedViewModel>, IStatusMessageProvider, IStatusProvider
	{
		private const int COM_INTEROP_PATH_TOO_LONG = -2147467259;
		/// <summary>
		/// Default page size of 200 items.
		/// </summary>
		private const int DEFAULT_ITEMS_PER_PAGE = 200;
		/// <summary>
		/// Timeout of 25000 ms, which is 25 seconds.
		/// </summary>
		private const int TIMEOUT_TIME_MS = 25000;
		private QueryContinueDragEventHandler _queryHandler;
		/// <summary>
		/// Commands of type ICommandCancellable, kept apart from the plain ICommand fields below.
		/// </summary>
		private ICommandCancellable _activateCloudViewCommand;
		private ICommandCancellable _activateLocalViewCommand;
		private ICommandCancellable _addFlagCommand;
		private ICommandCancellable _addRemoveTagsCommand;
		private ICommandCancellable _addTagsCommand;
		private ICommandCancellable _contentSelectionChangedCommand;
		private ICommandCancellable _copyOrMoveContentCommand;
		private ICommandCancellable _deleteChannelCommand;
		private ICommandCancellable _downloadCommand;
		private ICommandCancellable _filterSelectedCommand;
		private ICommandCancellable _modifyChannelCommand;
		private ICommandCancellable _refreshChannelCommand;
		private ICommandCancellable _removeContentFromChannelCommand;
		private ICommandCancellable _searchCommand;
		private ICommandCancellable _unlockChannelCommand;
		private ICommandCancellable _removeFlagCommand;
		private ICommand _scrollCommand;
		private ICommand _addContentToPaletteCommand;
		private ICommand _addContentCommand;
		private ICommand _editContentCommand;
		private ICommand _cancelCommand;
		private ICommand _clearSearchCommand;
		private ICommand _deleteSelectedVirtualizedThumbnailsCommand;
		private ICommand _deleteVirtualizedThumbnailsCommand;
		private ICommand _deselectContentCommand;
		private ICommand _doubleClickCommand;
		private ICommand _dragCommand;
		private ICommand _filterWrapToggleCommand;
		private ICommand _handleImageFailedCommand;
		private ICommand _hostInCloudCommand;
		private ICommand _openDownloadFolderCommand;
		private ICommand _openLocationCommand;
		private ICommand _publishCommand;
		private ICommand _publishToMarketplaceCommand;
		private ICommand _registerUserCommand;
		private ICommand _setAsChannelImageCommand;
		private ICommand _showEditChannelCommand;
		private ICommand _sliderChangedCommand;
		private ICommand _subscribeChannelCommand;
		private ICommand _upgradeCommand;
		private ICommand _viewTagEditorCommand;
		private ICommand _viewModeChangedCommand;
		private ICommand _virtualizeSelectedThumbnailCommand;
		private ICommand _virtualizeThumbnailsCommand;
		private ICommand _websiteNavigateCommand;
		private ICommand _uploadContentToCloudCommand;
		private ICommand _openFullContentViewCommand;
		private ICommand _getLinkCommand;
		private ICommand _toogleKeyCardVisibiltyCommand;
		private ICommand _doubleClickKeyCardCommand;
		private ICommand _keyCardSelectCommand;
		private ICommand _keyCardDeSelectCommand;
		private ICommand _breadCrumbClickCommand;
		private ICommand _clearBreadCrumbCommand;
		private ICommand _navigateBackCommand;
		private ICommand _runAuditUtilityCommand;
		private ICommand _viewSidePanelCommand;
		private bool _moveSelected;
		private ICommand _showRelatedContentCommand;
		private readonly IServiceScopeFactory _serviceScopeFactory;
		private bool _scrolling;
		/// <summary>
		/// These services are publicly settable, so assigning one after construction changes the
		/// instance the presenter uses from then on.
		/// </summary>
		public IChannelService ChannelService { get; set; }
		public IDownloadService DownloadService { get; set; }
		public IParameterService ParameterService { get; set; }
		public IAuthorizationService AuthorizationService { get; set; }
		public IContentService ContentService { get; set; }
		public IPluginService PluginService { get; set; }
		public IIndexContentService IndexContentService { get; set; }
		public IAnalyticsService AnalyticsService { get; set; }
		public ISettingsService SettingsService { get; set; }
		public ILinkService LinkService { get; set; }
		public IKeyCardsService KeyCardsService { get; set; }
		public IPaletteService PaletteService { get; set; }
		public IndexPresenter IndexPresenter { get; set; }
		public CloudPresenter CloudPresenter { get; set; }
		public SearchPresenter SearchPresenter { get; set; }
		/// <summary>
		/// Each of these can-execute flags starts as true.
		/// </summary>
		private bool _canAddTags = true;
		private bool _canRemoveFlag = true;
		private bool _canContentSelectionChange = true;
		private bool _canDeselectContent = true;
		private bool _canModifyChannel = true;
		private bool _canDeleteChannel = true;
		private bool _canDoubleClick = true;
		private bool _canDrag = true;
		private bool _canScroll = true;
		private bool _canCancel = true;
		private bool _canSelectFilter = true;
		private bool _canRemoveContent = true;
		private bool _canPublishCloudChannel = true;
		private bool _canRegisterUser = true;
		private bool _canOpenContent = true;
		/// <summary>
		/// The error code map service goes only to the base class. Every other dependency is
		/// assigned before OnInitialize is called, so InitializeServices and OnLoad find the
		/// services and sibling presenters already set.
		/// </summary>
		public ChannelPresenter(IErrorCodeMapService errorCodeMapService, IServiceScopeFactory serviceScopeFactory, IAuthorizationService authorizationService, IChannelService channelService, IContentService contentService, IAnalyticsService analyticsService, ILinkService linkService, IDownloadService downloadService, IIndexContentService indexContentService, IPluginService pluginService, IParameterService parameterService, IKeyCardsService keyCardsService, ISettingsService settingsService, IPaletteService paletteService, IndexPresenter indexPresenter, CloudPresenter cloudPresenter, SearchPresenter searchPresenter) : base(errorCodeMapService)
		{
			_serviceScopeFactory = serviceScopeFactory;
			AuthorizationService = authorizationService;
			ChannelService = channelService;
			ContentService = contentService;
			AnalyticsService = analyticsService;
			LinkService = linkService;
			DownloadService = downloadService;
			PluginService = pluginService;
			ParameterService = parameterService;
			KeyCardsService = keyCardsService;
			IndexContentService = indexContentService;
			SettingsService = settingsService;
			PaletteService = paletteService;
			IndexPresenter = indexPresenter;
			CloudPresenter = cloudPresenter;
			SearchPresenter = searchPresenter;
			OnInitialize();
		}
		/// <summary>
		/// Runs from the constructor and may be called again; the IsInitialized check keeps the
		/// hookups and OnLoad inside it from running on a second call.
		/// </summary>
		public override void OnInitialize()
		{
			if (!IsInitialized)
			{
				// Base setup runs first, before ContentViewModel and ViewModel have their events
				// hooked below.
				base.OnInitialize();
				InitializeServices();
				ContentViewModel.IsPathGood += ContentViewModel_IsPathGood;
				ViewModel.OnSortOptionChanged += ContentSort_ChangedEvent;
				// Keeps a delegate to DragSourceQueryContinueDrag in a field rather than creating
				// it where it is used.
				_queryHandler = DragSourceQueryContinueDrag;
				OnLoad();
			}
			// This line is outside the IsInitialized check, so it runs on every call to
			// OnInitialize, including calls made after initialization.
			Application.Current.Exit += Current_Exit;
		}
		/// <summary>
		/// Handler for the view model's sort-change event. It is async void, so the catch is the
		/// only place a refresh failure is handled; without it the exception would be rethrown on
		/// the synchronization context instead of being logged.
		/// </summary>
		private async void ContentSort_ChangedEvent(object sender, EventArgs e)
		{
			try
			{
				// Reads SelectedSortOption and discards the value; RefreshChannel is not passed
				// the sort option here.
				_ = ViewModel.SelectedSortOption;
				// Passing CancellationToken.None means nothing can cancel a refresh started by a
				// sort change.
				await RefreshChannel(CancellationToken.None);
			}
			catch (Exception exception)
			{
				LOG.Error(exception);
			}
		}
		/// <summary>
		/// On application exit, clears the persisted search with both arguments true and then drops
		/// the aggregator subscriptions. The empty catch swallows any failure so shutdown continues
		/// even if clearing or unregistering throws.
		/// </summary>
		private void Current_Exit(object sender, ExitEventArgs e)
		{
			try
			{
				ClearPersistedSearch(true, true);
				UnregisterEvents();
			}
			catch
			{
			}
		}
		/// <summary>
		/// Subscribes thirteen handlers. The alert, has-changes, refresh-content and
		/// resend-plugin-message handlers are marshalled to the UI thread. The others take the
		/// aggregator's default thread option, so they must not assume they run on the UI thread.
		/// </summary>
		protected override void RegisterEvents()
		{
			EventAggregator.GetEvent<ChannelIndexingAlert>().Subscribe(ChannelIndexAlertHandler, ThreadOption.UIThread);
			EventAggregator.GetEvent<ChannelIndexingCompleteAlert>().Subscribe(ChannelIndexingCompleteAlertHandler, ThreadOption.UIThread);
			EventAggregator.GetEvent<EditChannel>().Subscribe(ChannelEditedHandler);
			EventAggregator.GetEvent<HasChanges>().Subscribe(ChannelHasChangesHandler, ThreadOption.UIThread);
			EventAggregator.GetEvent<PreviewSelection>().Subscribe(PreviewSelectionHandler);
			EventAggregator.GetEvent<RefreshChannelContent>().Subscribe(RefreshChannelContentHandler, ThreadOption.UIThread);
			EventAggregator.GetEvent<ResendPluginMessage>().Subscribe(ResendPluginMessageHandler, ThreadOption.UIThread);
			EventAggregator.GetEvent<SubscribeChannel>().Subscribe(SubscribeChannelHandler);
			EventAggregator.GetEvent<UnSubscribeChannel>().Subscribe(UnSubscribeChannelHandler);
			EventAggregator.GetEvent<Updated>().Subscribe(ContentUpdatedHandler);
			EventAggregator.GetEvent<ObjectBeginSynchronizingEvent>().Subscribe(OnObjectBeginSync);
			EventAggregator.GetEvent<ObjectEndSynchronizingEvent>().Subscribe(OnObjectEndSync);
			EventAggregator.GetEvent<ChannelUploadStatusChangeEvent>().Subscribe(ChannelUploadStatusChange);
		}
		/// <summary>
		/// Removes exactly the thirteen handlers that RegisterEvents adds, one per event type in
		/// the same order; a handler added to RegisterEvents needs a matching line here or it stays
		/// subscribed after exit.
		/// </summary>
		protected override void UnregisterEvents()
		{
			EventAggregator.GetEvent<ChannelIndexingAlert>().Unsubscribe(ChannelIndexAlertHandler);
			EventAggregator.GetEvent<ChannelIndexingCompleteAlert>().Unsubscribe(ChannelIndexingCompleteAlertHandler);
			EventAggregator.GetEvent<EditChannel>().Unsubscribe(ChannelEditedHandler);
			EventAggregator.GetEvent<HasChanges>().Unsubscribe(ChannelHasChangesHandler);
			EventAggregator.GetEvent<PreviewSelection>().Unsubscribe(PreviewSelectionHandler);
			EventAggregator.GetEvent<RefreshChannelContent>().Unsubscribe(RefreshChannelContentHandler);
			EventAggregator.GetEvent<ResendPluginMessage>().Unsubscribe(ResendPluginMessageHandler);
			EventAggregator.GetEvent<SubscribeChannel>().Unsubscribe(SubscribeChannelHandler);
			EventAggregator.GetEvent<UnSubscribeChannel>().Unsubscribe(UnSubscribeChannelHandler);
			EventAggregator.GetEvent<Updated>().Unsubscribe(ContentUpdatedHandler);
			EventAggregator.GetEvent<ObjectBeginSynchronizingEvent>().Unsubscribe(OnObjectBeginSync);
			EventAggregator.GetEvent<ObjectEndSynchronizingEvent>().Unsubscribe(OnObjectEndSync);
			EventAggregator.GetEvent<ChannelUploadStatusChangeEvent>().Unsubscribe(ChannelUploadStatusChange);
		}
	}
}
