/*
 * Drives the project navigator dockable pane inside Revit. It keeps a ProjectViewModel for each
 * document it has set up and updates it from Revit's document lifecycle events: create, open,
 * change, save, save-as, synchronize, close and view activation. It also turns gestures in the
 * pane, such as click, double click, drag, search and filters, into Revit API calls. Most commands
 * are CommandingExternalEvent instances whose handlers receive a UIApplication. The shared
 * RevitApp flags IsDocumentOpening and IsActivatingView gate both command availability and event
 * handling, so the handlers that set them clear them again in finally blocks. User actions are
 * reported through Track, which builds an analytics activity and hands it to PluginService.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using AVAIL.Infrastructure.Analytics.Enums;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.UI.Core.Commands;
using AVAIL.UI.Core.Events;
using AVAIL.UI.Core.Helpers;
using AVAIL.Infrastructure.Events;
using Avail.RevitPlugin.RevitExternalEventHandlers;
using Avail.RevitPlugin.UI.Commands;
using Avail.RevitPlugin.UI.DataAccess;
using Avail.RevitPlugin.UI.DataAccess.Interfaces;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Events;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Handlers;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Interfaces;
using IPluginService = Avail.RevitPlugin.UI.Interfaces.IPluginService;
using Avail.RevitPlugin.UI.RevitCommands;
using Avail.RevitPlugin.UI.ViewModels;
using Avail.RevitPlugin.UI.Views;
using Hydrogen.Net.Core.Models.Analytics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Input;

namespace Avail.RevitPlugin.UI.Presenters
{
    /// <summary>
    /// Presenter tying ProjectNavigatorView and ProjectNavigatorViewModel to Revit. State lives in
    /// three places: its own private fields, the ViewModel (projects, current project, current
    /// view, busy and auth flags), and the static RevitApp (UIApplication handle and the shared
    /// opening and activating flags).
    /// </summary>
    public class ProjectNavigatorPresenter : PresenterBase<ProjectNavigatorView, ProjectNavigatorViewModel>
    {
        #region Private Fields
        /// <summary>
        /// External event whose handler refreshes authentication state inside Revit's API context.
        /// It is also stored on RevitApp.AuthenticationStatusChangeEvent so
        /// ConnectionStateChangedHandler can raise it. UnregisterEvents disposes it and clears both
        /// references.
        /// </summary>
        private ExternalEvent _authenticationStatusChangeEvent;
        /// <summary>
        /// Last connection state recorded by ConnectionStateChangedHandler. It is compared with
        /// RevitApp.IsConnected so that work runs only on a change between connected and
        /// disconnected, not on every notification.
        /// </summary>
        private bool _isConnected;
        /// <summary>
        /// Document type captured in DocumentCreating and passed to SetupProject by
        /// UpdateActiveDocument. DocumentCreated's finally block resets it to NotALoadableType, so
        /// later setups triggered by open, activation or save-as do not inherit the type of a newly
        /// created document.
        /// </summary>
        private DocumentType _createdDocumentType;
        /// <summary>
        /// When true, CanExecuteCategoryFilterSelected returns false, which disables category
        /// filter selection.
        /// </summary>
        private bool _isExecutingNavigate;
        /// <summary>
        /// Whether this plugin's dockable pane is currently visible. It is kept current from
        /// DockableFrameVisibilityChanged, the TogglePaneChange event and after each document open.
        /// CanShowOpenProjectNavigator reads it so the open-navigator command is offered only while
        /// the pane is hidden.
        /// </summary>
        private bool _isShown;
        private ICommand _searchCommand;
        private ICommand _clearSearchCommand;
        private ICommand _showPriravioWindowCommand;
        private ICommand _dragCommand;
        private ICommand _clickCommand;
        private ICommand _deselectCommand;
        private ICommand _doubleClickCommand;
        private ICommand _openParentCommand;
        private ICommand _elementFilterSelectedCommand;
        private ICommand _categoryFilterSelectedCommand;
        private ICommand _openChildCommand;
        private ICommand _clearCategoryFiltersCommand;
        private ICommand _showRecentlyViewedCommand;
        private ICommand _refreshActiveProjectCommand;
        private ICommand _activateProjectCommand;
        private ICommand _openProjectNavigatorCommand;
        private ICommand _openAllInstancesCommand;
        /// <summary>
        /// Polls whether the desktop application is installed and stops itself once the check
        /// succeeds. It is set up by InitializeTimers.
        /// </summary>
        private readonly System.Timers.Timer _priravioInstalledTimer = new System.Timers.Timer();
        private ICommand _loginCommand;
        /// <summary>
        /// Measures document load time: it is started in DocumentOpening and stopped at the top of
        /// DocumentOpened, and the elapsed milliseconds are sent through Track. It is a field
        /// because the two events are separate callbacks.
        /// </summary>
        private Stopwatch _stopwatch;
        #endregion

        #region Properties
        public IPluginService PluginService { get; set; }
        public ContentPresenter ContentPresenter { get; set; }
        public IRevitDocumentClient RevitDocumentClient { get; set; }
        public IRecentViewsManager RecentViewsManager { get; set; }
        #endregion
        #region Constructor

        /// <summary>
        /// Stores the injected services before calling OnInitialize. The order matters because
        /// OnInitialize reads ContentPresenter.View, and the handlers it subscribes use
        /// PluginService, RevitDocumentClient and RecentViewsManager.
        /// </summary>
        public ProjectNavigatorPresenter(IErrorCodeMapService errorCodeMapService, IPluginService pluginService, ContentPresenter contentPresenter, IRevitDocumentClient revitDocumentClient, IRecentViewsManager recentViewsManager) : base(errorCodeMapService)
        {
            PluginService = pluginService;
            ContentPresenter = contentPresenter;
            RevitDocumentClient = revitDocumentClient;
            RecentViewsManager = recentViewsManager;
            OnInitialize();
        }

        #endregion

        #region Overrides

        public override void OnLoad()
        {
            base.OnLoad();
        }

        public override void OnUnload()
        {
            base.OnUnload();
        }

        /// <summary>
        /// Registers each command under its global AvailCommands slot and keeps the instance in a
        /// field, so UnregisterCommands can pass the same object back. CommandBase handlers run
        /// directly with no arguments. CommandingExternalEvent handlers also receive a
        /// UIApplication and, for the generic forms, the command parameter. Most use CanExecute, so
        /// they are unavailable while RevitApp.IsDocumentOpening is set.
        /// </summary>
        public override void RegisterCommands()
        {
            AvailCommands.SearchCommand.Register(_searchCommand = new CommandBase(OnSearch, CanExecute));
            AvailCommands.ClearSearchCommand.Register(_clearSearchCommand = new CommandBase(OnClearSearch, CanExecute));
            AvailCommands.ShowAvailWindowCommand.Register(_showPriravioWindowCommand = new CommandingExternalEvent(OnShowPriravioWindow, CanExecute));
            AvailCommands.DragCommand.Register(_dragCommand = new CommandingExternalEvent<IList>(OnStartDrag, CanExecute));
            AvailCommands.ClickCommand.Register(_clickCommand = new CommandingExternalEvent<IList>(OnClick, CanExecute));
            AvailCommands.DeselectCommand.Register(_deselectCommand = new CommandingExternalEvent<IList>(OnDeselect, CanExecute));
            AvailCommands.DoubleClickCommand.Register(_doubleClickCommand = new CommandingExternalEvent<ItemViewModel>(OnDoubleClick, CanExecute));
            AvailCommands.OpenParentCommand.Register(_openParentCommand = new CommandingExternalEvent<ItemViewModel>(OnOpenParentItem, CanExecute));
            AvailCommands.ElementFilterSelectedCommand.Register(_elementFilterSelectedCommand = new CommandingExternalEvent<ElementFilterViewModel>(OnElementFilterSelected, CanExecute));
            AvailCommands.OpenChildCommand.Register(_openChildCommand = new CommandingExternalEvent<ItemViewModel>(OnOpenChildItem, CanExecute));
            // Category filter selection uses a stricter predicate: besides the document-opening
            // check it is blocked while _isExecutingNavigate is true.
            AvailCommands.CategoryFilterSelectedCommand.Register(_categoryFilterSelectedCommand = new CommandingExternalEvent(OnCategoryFilterSelected, CanExecuteCategoryFilterSelected));
            // Registered without a can-execute predicate, unlike the other commands here.
            AvailCommands.ClearCategoryFiltersCommand.Register(_clearCategoryFiltersCommand = new CommandBase(ClearCategoryFilters));
            AvailCommands.ShowRecentlyViewedCommand.Register(_showRecentlyViewedCommand = new CommandingExternalEvent(OnShowRecentlyViewed, CanExecute));
            AvailCommands.ActivateProjectCommand.Register(_activateProjectCommand = new CommandingExternalEvent<ProjectViewModel>(OnActivateProject, CanExecute));
            AvailCommands.RefreshActiveProjectCommand.Register(_refreshActiveProjectCommand = new CommandingExternalEvent<ProjectViewModel>(OnRefreshActiveProject, CanExecute));
            // Offered only while the pane is hidden; see CanShowOpenProjectNavigator.
            AvailCommands.OpenProjectNavigatorCommand.Register(_openProjectNavigatorCommand = new CommandBase(OnOpenProjectNavigator, CanShowOpenProjectNavigator));
            AvailCommands.OpenAllInstancesCommand.Register(_openAllInstancesCommand = new CommandingExternalEvent<IList>(OnOpenAllInstances, CanExecute));
            AvailCommands.LoginCommand.Register(_loginCommand = new CommandingExternalEvent(OnLogin, CanExecute));
        }

        /// <summary>
        /// Mirrors RegisterCommands with the exact instances stored in the command fields; a
        /// differently created command object would not match the registered one.
        /// </summary>
        public override void UnregisterCommands()
        {
            AvailCommands.SearchCommand.Unregister(_searchCommand);
            AvailCommands.ClearSearchCommand.Unregister(_clearSearchCommand);
            AvailCommands.ShowAvailWindowCommand.Unregister(_showPriravioWindowCommand);
            AvailCommands.DragCommand.Unregister(_dragCommand);
            AvailCommands.ClickCommand.Unregister(_clickCommand);
            AvailCommands.DeselectCommand.Unregister(_deselectCommand);
            AvailCommands.DoubleClickCommand.Unregister(_doubleClickCommand);
            AvailCommands.OpenParentCommand.Unregister(_openParentCommand);
            AvailCommands.ElementFilterSelectedCommand.Unregister(_elementFilterSelectedCommand);
            AvailCommands.ClearCategoryFiltersCommand.Unregister(_clearCategoryFiltersCommand);
            AvailCommands.CategoryFilterSelectedCommand.Unregister(_categoryFilterSelectedCommand);
            AvailCommands.OpenChildCommand.Unregister(_openChildCommand);
            AvailCommands.ShowRecentlyViewedCommand.Unregister(_showRecentlyViewedCommand);
            AvailCommands.ActivateProjectCommand.Unregister(_activateProjectCommand);
            AvailCommands.RefreshActiveProjectCommand.Unregister(_refreshActiveProjectCommand);
            AvailCommands.OpenProjectNavigatorCommand.Unregister(_openProjectNavigatorCommand);
            AvailCommands.OpenAllInstancesCommand.Unregister(_openAllInstancesCommand);
            AvailCommands.LoginCommand.Unregister(_loginCommand);
        }

        /// <summary>
        /// Runs base initialization first, then subscribes to Revit and aggregator events and
        /// starts the install-check timer. After that it builds the login view model, which is
        /// handed the _loginCommand field, so that field must already have been assigned by
        /// RegisterCommands for the login button to work.
        /// </summary>
        public override void OnInitialize()
        {
            LOG.Debug("Initializing ProjectNavigatorPresenter");
            base.OnInitialize();

            LOG.Debug("Setting up events");
            RegisterEvents();

            LOG.Debug("Starting timers");
            InitializeTimers();

            ViewModel.LoginViewModel = new LoginViewModel()
            {
                LoginCommand = _loginCommand
            };
            // Places the content presenter's view inside the pane's content control, so the
            // navigator view hosts that second view.
            View.PriravioContentControl.Content = ContentPresenter.View;
        }

        /// <summary>
        /// Unsubscribes every event before base disposal, so Revit and the aggregator stop calling
        /// into a disposed presenter. Any exception is logged and not rethrown.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                UnregisterEvents();
                base.Dispose();
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }
        #endregion

        #region Events        
        /// <summary>
        /// Reports a text search to analytics, with the search text as label and the current count
        /// of the filtered list view as value. A blank or whitespace-only search is not reported
        /// because of the Trim check. Exceptions, including ones from a missing current project,
        /// are logged.
        /// </summary>
        private void ItemListViewModel_OnSearch(object sender)
        {
            try
            {
                if (!string.IsNullOrEmpty(ViewModel.CurrentProject.ProjectData.TextSearch.Trim()))
                {
                    Track("Project Search", "Text Search", ViewModel.CurrentProject.ProjectData.TextSearch, ViewModel.CurrentProject.ProjectData.ListCollectionView.Count);
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Subscribes to Revit application events, UI application events and the event aggregator.
        /// Every subscription here has a matching removal in UnregisterEvents, so a handler added
        /// here without that counterpart would keep the presenter reachable after Dispose. A
        /// failure part-way through is logged, and the subscriptions made before it stay in place.
        /// </summary>
        private void RegisterEvents()
        {
            try
            {
                ItemListViewModel.OnSearch += ItemListViewModel_OnSearch;
                RevitApp.UIControlledApplication.ControlledApplication.DocumentClosing += Application_DocumentClosing;
                RevitApp.UIControlledApplication.ControlledApplication.DocumentClosed += Application_DocumentClosed;
                RevitApp.UIControlledApplication.ControlledApplication.DocumentOpening += Application_DocumentOpening;
                RevitApp.UIControlledApplication.ControlledApplication.DocumentOpened += Application_DocumentOpened;
                RevitApp.UIControlledApplication.ControlledApplication.DocumentChanged += Application_DocumentChanged;
                RevitApp.UIControlledApplication.ControlledApplication.DocumentCreating += Application_DocumentCreating;
                RevitApp.UIControlledApplication.ControlledApplication.DocumentCreated += Application_DocumentCreated;
                RevitApp.UIControlledApplication.ViewActivated += Application_ViewActivated;
                RevitApp.UIControlledApplication.ControlledApplication.DocumentSynchronizingWithCentral += Application_DocumentSynchronizing;
                RevitApp.UIControlledApplication.ControlledApplication.DocumentSynchronizedWithCentral += Application_DocumentSynchronized;
                RevitApp.UIControlledApplication.ControlledApplication.DocumentSaved += Application_DocumentSaved;
                RevitApp.UIControlledApplication.ControlledApplication.DocumentSavedAs += Application_DocumentSavedAs;
                RevitApp.UIControlledApplication.ControlledApplication.DocumentSavingAs += Application_DocumentSavingAs;

                RevitApp.UIControlledApplication.DockableFrameVisibilityChanged += DockableFrameVisibilityChanged;

                // UIUpdated and TogglePaneChange are delivered on the UI thread. ConnectionChange
                // and ShowInstanceNavigator run on the publisher's thread, so those handlers must
                // not assume UI-thread access beyond what their own calls tolerate.
                EventAggregator.GetEvent<AVAIL.UI.Core.Events.AvailEvents.UIUpdated>().Subscribe(UIUpdatedHandler, ThreadOption.UIThread);
                EventAggregator.GetEvent<Events.AvailEvents.ConnectionChange>().Subscribe(ConnectionStateChangedHandler, ThreadOption.PublisherThread);
                EventAggregator.GetEvent<Events.AvailEvents.ShowInstanceNavigator>().Subscribe(ShowInstanceNavigatorHandler, ThreadOption.PublisherThread);
                EventAggregator.GetEvent<Events.AvailEvents.TogglePaneChange>().Subscribe(TogglePaneChangeHandler, ThreadOption.UIThread);

                // An ExternalEvent handler runs inside Revit's API context when the event is
                // raised. This lets ConnectionStateChangedHandler, which runs on the publisher
                // thread, trigger AuthenticationChangeHandler safely later.
                _authenticationStatusChangeEvent = ExternalEvent.Create(new ExternalEventHandler(AuthenticationChangeHandler));
                RevitApp.AuthenticationStatusChangeEvent = _authenticationStatusChangeEvent;

                // Subscribes a handler that removes itself the first time Revit goes idle, so it
                // fires at most once per registration.
                RevitApp.UIControlledApplication.Idling += UIControlledApplication_Idling;
            }
            catch (Exception ex)
            {
                LOG.Error($"Unable to register Events - ERROR ", ex);
            }
        }

        /// <summary>
        /// One-shot handler: it unsubscribes itself on the first Idling callback and does nothing
        /// else.
        /// </summary>
        private void UIControlledApplication_Idling(object sender, IdlingEventArgs e)
        {
            RevitApp.UIControlledApplication.Idling -= UIControlledApplication_Idling;
        }

        /// <summary>
        /// Removes every subscription added in RegisterEvents. It then disposes the authentication
        /// external event and nulls the shared RevitApp reference, so ConnectionStateChangedHandler
        /// cannot raise an event that has already been disposed. The null check lets this run
        /// safely when registration never created the event.
        /// </summary>
        private void UnregisterEvents()
        {
            try
            {
                ItemListViewModel.OnSearch -= ItemListViewModel_OnSearch;
                RevitApp.UIControlledApplication.ControlledApplication.DocumentClosing -= Application_DocumentClosing;
                RevitApp.UIControlledApplication.ControlledApplication.DocumentClosed -= Application_DocumentClosed;
                RevitApp.UIControlledApplication.ControlledApplication.DocumentOpening -= Application_DocumentOpening;
                RevitApp.UIControlledApplication.ControlledApplication.DocumentOpened -= Application_DocumentOpened;
                RevitApp.UIControlledApplication.ControlledApplication.DocumentChanged -= Application_DocumentChanged;
                RevitApp.UIControlledApplication.ControlledApplication.DocumentCreating -= Application_DocumentCreating;
                RevitApp.UIControlledApplication.ControlledApplication.DocumentCreated -= Application_DocumentCreated;
                RevitApp.UIControlledApplication.ViewActivated -= Application_ViewActivated;
                RevitApp.UIControlledApplication.ControlledApplication.DocumentSynchronizingWithCentral -= Application_DocumentSynchronizing;
                RevitApp.UIControlledApplication.ControlledApplication.DocumentSynchronizedWithCentral -= Application_DocumentSynchronized;
                RevitApp.UIControlledApplication.ControlledApplication.DocumentSavedAs -= Application_DocumentSavedAs;
                RevitApp.UIControlledApplication.ControlledApplication.DocumentSavingAs -= Application_DocumentSavingAs;
                RevitApp.UIControlledApplication.ControlledApplication.DocumentSaved -= Application_DocumentSaved;
                RevitApp.UIControlledApplication.DockableFrameVisibilityChanged -= DockableFrameVisibilityChanged;

                EventAggregator.GetEvent<AVAIL.UI.Core.Events.AvailEvents.UIUpdated>().Unsubscribe(UIUpdatedHandler);
                EventAggregator.GetEvent<Events.AvailEvents.ConnectionChange>().Unsubscribe(ConnectionStateChangedHandler);
                EventAggregator.GetEvent<Events.AvailEvents.ShowInstanceNavigator>().Unsubscribe(ShowInstanceNavigatorHandler);
                EventAggregator.GetEvent<Events.AvailEvents.TogglePaneChange>().Unsubscribe(TogglePaneChangeHandler);

                if (_authenticationStatusChangeEvent != null)
                {
                    _authenticationStatusChangeEvent.Dispose();
                    RevitApp.AuthenticationStatusChangeEvent = null;
                    _authenticationStatusChangeEvent = null;
                }
            }
            catch (Exception ex)
            {
                LOG.Error($"Unable to unregister Events - ERROR ", ex);
            }
        }

        /// <summary>
        /// Shared can-execute predicate: commands are blocked while RevitApp.IsDocumentOpening is
        /// set. Document creating, opening and synchronizing set that flag, and so does
        /// OnRefreshActiveProject.
        /// </summary>
        private bool CanExecute()
        {
            return !RevitApp.IsDocumentOpening;
        }

        /// <summary>
        /// The open-navigator command is available only when the pane is not already shown.
        /// </summary>
        private bool CanShowOpenProjectNavigator()
        {
            if (_isShown)
            {
                return false;
            }

            return true;
        }

        private bool CanExecuteCategoryFilterSelected()
        {
            return CanExecute() && !_isExecutingNavigate;
        }

        /// <summary>
        /// Runs inside Revit's API context when the authentication external event is raised. It
        /// refreshes auth state and clears IsConnecting only once authenticated. If authentication
        /// has not completed, IsConnecting keeps the true value set by
        /// ConnectionStateChangedHandler.
        /// </summary>
        private void AuthenticationChangeHandler(UIApplication application)
        {
            try
            {
                ViewModel.RefreshAuth();
                if (ViewModel.IsAuthenticated)
                {
                    ViewModel.IsConnecting = false;
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Revit raises this event for every dockable pane, so only changes to this plugin's pane,
        /// matched by DOCKABLE_PANE_GUID, are acted on. The new visibility is saved through
        /// ToggleCommand so CheckOpenPanel can restore it when the next document opens, and it is
        /// mirrored into _isShown.
        /// </summary>
        private void DockableFrameVisibilityChanged(object sender, DockableFrameVisibilityChangedEventArgs args)
        {
            try
            {
                var dockablePane = RevitApp.UIApplication.GetDockablePane(args.PaneId);
                dockablePane.IsShown();
                dockablePane.GetTitle();
                // DockablePaneId equality compares the pane GUIDs, so a fresh id built from the
                // constant matches the registered pane.
                if (args.PaneId == new DockablePaneId(AvailDockPanel.DOCKABLE_PANE_GUID))
                {
                    ToggleCommand.SavePanelState(args.DockableFrameShown);
                    _isShown = args.DockableFrameShown;
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Keeps _isShown in step when the pane is toggled from elsewhere and the change is
        /// published through the aggregator.
        /// </summary>
        private void TogglePaneChangeHandler(bool isShown)
        {
            _isShown = isShown;
        }

        /// <summary>
        /// Handles a request from elsewhere to open the instance navigator for an element. It
        /// always asks ShowInstanceNavigator to open the navigator and ignores the found or
        /// not-found result.
        /// </summary>
        private void ShowInstanceNavigatorHandler(Events.AvailEvents.ShowInstanceNavigatorEventArgs args)
        {
            try
            {
                ShowInstanceNavigator(args.UIApplication, args.ElementId, true);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Maps a Revit element to the navigator tree node that lists its instances, builds that
        /// node's instance list and, when requested, opens the instance navigator. Family instances
        /// and family symbols resolve through the family node to its child type node. Groups
        /// resolve to their group type node, assembly instances to their type node, and group
        /// types, assembly types and schedules match top-level nodes directly. It returns the
        /// node's HasInstances after building, and false when the element has no matching branch or
        /// node, or when an exception is logged.
        /// </summary>
        private bool ShowInstanceNavigator(UIApplication application, ElementId elementId, bool openInstanceNavigator = false)
        {
            bool elementFound = false;
            try
            {
                var element = application.ActiveUIDocument.Document.GetElement(elementId);

                if (element is FamilyInstance familyInstance)
                {
                    var symbol = familyInstance.Symbol;
                    var family = symbol.Family;

                    if (symbol != null && family != null)
                    {
                        // Family nodes are matched by family id at the top level of ProjectData;
                        // the type node is then searched among that family's Children by symbol
                        // id. For example, a door instance whose family id is 101 and type id is
                        // 205 resolves to node 101, then to its child 205.
                        var familyNode = ViewModel.CurrentProject.ProjectData.FirstOrDefault(x => x.Id == family.Id);
                        if (familyNode != null)
                        {
                            var familyTypeNode = familyNode.Children.FirstOrDefault(x => x.Id == symbol.Id);
                            if (familyTypeNode != null)
                            {
                                ViewModel.CurrentProject.BuildInstancesList(application, familyTypeNode);
                                // The list is built before checking HasInstances, so the flag
                                // reflects the current model. The navigator is opened only when
                                // the caller asked for it and at least one instance was found.
                                if (openInstanceNavigator && familyTypeNode.HasInstances)
                                {
                                    ViewModel.CurrentProject.OpenInstanceNavigator(application, familyTypeNode);
                                }
                                elementFound = familyTypeNode.HasInstances;
                            }
                        }
                    }
                }
                else if (element is FamilySymbol symbol)
                {
                    var family = symbol.Family;
                    if (family != null)
                    {
                        var familyNode = ViewModel.CurrentProject.ProjectData.FirstOrDefault(x => x.Id == family.Id);
                        if (familyNode != null)
                        {
                            var familyTypeNode = familyNode.Children.FirstOrDefault(x => x.Id == symbol.Id);
                            if (familyTypeNode != null)
                            {
                                ViewModel.CurrentProject.BuildInstancesList(application, familyTypeNode);
                                if (openInstanceNavigator && familyTypeNode.HasInstances)
                                {
                                    ViewModel.CurrentProject.OpenInstanceNavigator(application, familyTypeNode);
                                }
                                elementFound = familyTypeNode.HasInstances;
                            }
                        }
                    }
                }
                else if (element is GroupType groupType)
                {
                    var groupTypeNode = ViewModel.CurrentProject.ProjectData.FirstOrDefault(x => x.Id == groupType.Id);
                    if (groupTypeNode != null)
                    {
                        ViewModel.CurrentProject.BuildInstancesList(application, groupTypeNode);
                        if (openInstanceNavigator && groupTypeNode.HasInstances)
                        {
                            ViewModel.CurrentProject.OpenInstanceNavigator(application, groupTypeNode);
                        }
                        elementFound = groupTypeNode.HasInstances;
                    }
                }
                else if (element is Group group)
                {
                    // A placed group is resolved through its GroupType, whose node sits at the top
                    // level of ProjectData like a directly selected group type.
                    if (group.GroupType != null)
                    {
                        var groupTypeNode = ViewModel.CurrentProject.ProjectData.FirstOrDefault(x => x.Id == group.GroupType.Id);
                        if (groupTypeNode != null)
                        {
                            ViewModel.CurrentProject.BuildInstancesList(application, groupTypeNode);
                            if (openInstanceNavigator && groupTypeNode.HasInstances)
                            {
                                ViewModel.CurrentProject.OpenInstanceNavigator(application, groupTypeNode);
                            }
                            elementFound = groupTypeNode.HasInstances;
                        }
                    }
                }
                else if (element is AssemblyType assemblyType)
                {
                    var assemblyTypeNode = ViewModel.CurrentProject.ProjectData.FirstOrDefault(x => x.Id == assemblyType.Id);
                    if (assemblyTypeNode != null)
                    {
                        ViewModel.CurrentProject.BuildInstancesList(application, assemblyTypeNode);
                        if (openInstanceNavigator && assemblyTypeNode.HasInstances)
                        {
                            ViewModel.CurrentProject.OpenInstanceNavigator(application, assemblyTypeNode);
                        }
                        elementFound = assemblyTypeNode.HasInstances;
                    }
                }
                else if (element is AssemblyInstance assemblyInstance)
                {
                    // An assembly instance carries no direct type reference here, so its type node
                    // is looked up through GetTypeId().
                    var assemblyTypeNode = ViewModel.CurrentProject.ProjectData.FirstOrDefault(x => x.Id == assemblyInstance.GetTypeId());
                    if (assemblyTypeNode != null)
                    {
                        ViewModel.CurrentProject.BuildInstancesList(application, assemblyTypeNode);
                        if (openInstanceNavigator && assemblyTypeNode.HasInstances)
                        {
                            ViewModel.CurrentProject.OpenInstanceNavigator(application, assemblyTypeNode);
                        }
                        elementFound = assemblyTypeNode.HasInstances;
                    }
                }
                else if (element is ViewSchedule schedule)
                {
                    // A schedule is its own node: BuildInstancesList collects the elements it
                    // lists.
                    var scheduleNode = ViewModel.CurrentProject.ProjectData.FirstOrDefault(x => x.Id == schedule.Id);
                    if (scheduleNode != null)
                    {
                        ViewModel.CurrentProject.BuildInstancesList(application, scheduleNode);
                        if (openInstanceNavigator && scheduleNode.HasInstances)
                        {
                            ViewModel.CurrentProject.OpenInstanceNavigator(application, scheduleNode);
                        }
                        elementFound = scheduleNode.HasInstances;
                    }
                }

            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }

            return elementFound;
        }

        /// <summary>
        /// Detects connect and disconnect transitions by comparing RevitApp.IsConnected with the
        /// last recorded value. On connect it marks the view model as connecting and raises the
        /// authentication external event, unless a raise is already pending. On disconnect it
        /// clears the connecting flag. The finally block records the received value even when an
        /// exception is thrown, so the next call compares against it.
        /// </summary>
        private void ConnectionStateChangedHandler(bool isConnected)
        {
            try
            {
                ViewModel.RefreshAuth();
                if (RevitApp.IsConnected && _isConnected != RevitApp.IsConnected)
                {
                    LOG.Info("PRIRAVIO for Revit has CONNECTED to PRIRAVIO Desktop");

                    ViewModel.IsConnecting = true;
                    // IsPending prevents queuing a second authentication refresh while one has
                    // been raised but not yet run by Revit.
                    if (!RevitApp.AuthenticationStatusChangeEvent.IsPending)
                    {
                        RevitApp.AuthenticationStatusChangeEvent.Raise();
                    }
                }
                else if (!RevitApp.IsConnected && _isConnected != RevitApp.IsConnected)
                {
                    LOG.Info("PRIRAVIO for Revit has DISCONNECTED from PRIRAVIO Desktop");

                    ViewModel.IsConnecting = false;
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                _isConnected = isConnected;
            }
        }
        
        /// <summary>
        /// Redraws the UI through InvokeAsync when the UIUpdated event fires. Because the method is
        /// async void, nothing can observe an exception from it, so the try/catch around the await
        /// is the only place such errors are logged.
        /// </summary>
        private async void UIUpdatedHandler()
        {
            try
            {
                await InvokeAsync(() =>
                {
                    StirUI();
                });
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Clears the busy state set in DocumentClosing once Revit has finished closing the
        /// document.
        /// </summary>
        private void Application_DocumentClosed(object sender, DocumentClosedEventArgs e)
        {
            SetNotBusy();
        }

        /// <summary>
        /// Marks the view model busy and drops the project tied to the closing document while that
        /// document is still valid; DocumentClosed clears the busy state afterwards.
        /// </summary>
        private void Application_DocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            try
            {
                SetBusy();

                ViewModel.RemoveProject(e.Document);
            }
            catch (Exception ex)
            {
                LOG.Error("Error was thrown during DocumentClosing event. ERROR - ", ex);
            }
        }

        /// <summary>
        /// Records the new document's type for SetupProject. It also sets the shared opening flag
        /// so commands, DocumentChanged and ViewActivated hold off while the document is being
        /// built. DocumentCreated resets both.
        /// </summary>
        private void Application_DocumentCreating(object sender, DocumentCreatingEventArgs e)
        {
            try
            {
                SetBusy();

                _createdDocumentType = e.DocumentType;
                RevitApp.IsDocumentOpening = true;
            }
            catch (Exception ex)
            {
                LOG.Error("Error was thrown during DocumentCreating event. ERROR - ", ex);
            }
        }

        /// <summary>
        /// Sets up a project view model for a newly created document that has an active view. The
        /// finally block always runs: it restores the pane through CheckOpenPanel when the document
        /// has an active view, resets the captured document type, clears the opening flag and
        /// clears busy. For example, with an active view and IsLoadingFromAvail set, setup is
        /// skipped by the early return, but CheckOpenPanel still runs.
        /// </summary>
        private void Application_DocumentCreated(object sender, DocumentCreatedEventArgs e)
        {
            var addPanelState = false;
            try
            {
                if (e.IsCancelled() || e.Document == null)
                {
                    return;
                }

                var application = sender as Autodesk.Revit.ApplicationServices.Application;
                if (application != null)
                {
                    // Rebuilds the shared UIApplication from the event sender, since later calls,
                    // such as UpdateActiveDocument and Track, work from RevitApp.UIApplication.
                    RevitApp.UIApplication = new UIApplication(application);

                    addPanelState = e.Document.ActiveView != null;
                    if (RevitApp.IsLoadingFromAvail || !addPanelState)
                    {
                        return;
                    }

                    var document = e.Document;

                    // A fresh ProjectViewModel is set up and registered against the active
                    // document. The active view is then pushed into the recent-views list, which
                    // needs CurrentProject to hold the new project.
                    var activeProject = new ProjectViewModel();
                    UpdateActiveDocument(RevitApp.UIApplication, activeProject);

                    UpdateDatabaseElement(RevitApp.UIApplication, document.ActiveView);

                    LOG.Debug($"Document '{ViewModel.CurrentProject.Name}' created with Project ID: {ViewModel.CurrentProject.ProjectId}");
                }
            }
            catch (Exception ex)
            {
                LOG.Error("Error was thrown during DocumentCreated event. ERROR - ", ex);
            }
            finally
            {
                if (addPanelState)
                {
                    CheckOpenPanel();
                }

                _createdDocumentType = DocumentType.NotALoadableType;
                RevitApp.IsDocumentOpening = false;
                SetNotBusy();
            }
        }

        /// <summary>
        /// Sets the shared opening flag during synchronization with central, so commands and
        /// DocumentChanged skip work while Revit rewrites the model. DocumentSynchronized clears
        /// it.
        /// </summary>
        private void Application_DocumentSynchronizing(object sender, DocumentSynchronizingWithCentralEventArgs e)
        {
            try
            {
                RevitApp.IsDocumentOpening = true;
                LOG.Info($"Document '{e.Document.Title}' synchronizing...");
            }
            catch (Exception ex)
            {
                LOG.Error("Error was thrown during DocumentSynchronizing event. ERROR - ", ex);
            }
        }

        /// <summary>
        /// After a successful synchronization of a tracked document, sets the project up again with
        /// isNewSetup false and pushes it through SyncProject, logging the time taken. Every early
        /// return still reaches the finally block, so the opening flag set in DocumentSynchronizing
        /// is cleared whether or not the sync succeeded.
        /// </summary>
        private void Application_DocumentSynchronized(object sender, DocumentSynchronizedWithCentralEventArgs e)
        {
            try
            {
                if (e.IsCancelled() || e.Document == null)
                {
                    return;
                }

                if (RevitApp.IsLoadingFromAvail)
                {
                    return;
                }

                var application = sender as Autodesk.Revit.ApplicationServices.Application;
                if (application == null)
                {
                    return;
                }

                RevitApp.UIApplication = new UIApplication(application);

                // Only a Succeeded status with a project already registered for the document leads
                // to a resync; documents never set up by this presenter are left alone.
                if (e.Status == RevitAPIEventStatus.Succeeded &&
                    ViewModel.TryGetActiveProject(e.Document, out var projectViewModel))
                {
                    var stopwatch = new Stopwatch();
                    stopwatch.Start();

                    UpdateActiveDocument(RevitApp.UIApplication, projectViewModel, false);

                    LOG.Info($"Document '{projectViewModel.Name}' synchronized with Project ID: {projectViewModel.ProjectId}");

                    SyncProject(projectViewModel, e.Document);

                    stopwatch.Stop();
                    LOG.Info($"Document '{projectViewModel.Name}' with Id {projectViewModel.ProjectId} completed in {stopwatch.Elapsed}");
                }
            }
            catch (Exception ex)
            {
                LOG.Error("Error was thrown during DocumentSynchronized event. ERROR - ", ex);
            }
            finally
            {
                RevitApp.IsDocumentOpening = false;
            }
        }

        /// <summary>
        /// Starts the load-time stopwatch and sets the opening flag, so commands and
        /// DocumentChanged stay idle until DocumentOpened clears it.
        /// </summary>
        private void Application_DocumentOpening(object sender, DocumentOpeningEventArgs e)
        {
            try
            {
                _stopwatch = new Stopwatch();
                _stopwatch.Start();

                RevitApp.IsDocumentOpening = true;
            }
            catch (Exception ex)
            {
                LOG.Error("Error was thrown during DocumentOpening event. ERROR - ", ex);
            }
        }

        /// <summary>
        /// Completes a document open. A project already registered for the active document becomes
        /// current; otherwise a new project is set up. The active view is then recorded as recently
        /// viewed, and the load time is reported. The finally block clears the opening flag before
        /// CheckOpenPanel, so the pane can be restored whenever the document has an active view,
        /// including when setup was skipped.
        /// </summary>
        private void Application_DocumentOpened(object sender, DocumentOpenedEventArgs e)
        {
            var addPanelState = false;
            try
            {
                // Stopped first, so the reported load time covers Revit's open but not this
                // handler's own setup work.
                _stopwatch.Stop();

                if (e.IsCancelled() || e.Document == null)
                {
                    return;
                }

                var application = sender as Autodesk.Revit.ApplicationServices.Application;
                if (application != null)
                {
                    RevitApp.UIApplication = new UIApplication(application);
                    addPanelState = e.Document.ActiveView != null;
                    if (RevitApp.IsLoadingFromAvail || !addPanelState)
                    {
                        return;
                    }

                    // Works from the active UI document rather than e.Document, so the project is
                    // tied to the document the user sees.
                    var document = RevitApp.UIApplication.ActiveUIDocument.Document;
                    if (ViewModel.TryGetActiveProject(document, out var activeProject))
                    {
                        ViewModel.CurrentProject = activeProject;
                    }
                    else
                    {
                        var projectViewModel = new ProjectViewModel();
                        UpdateActiveDocument(RevitApp.UIApplication, projectViewModel);
                    }

                    UpdateDatabaseElement(RevitApp.UIApplication, document.ActiveView);

                    LOG.Info($"Document '{ViewModel.CurrentProject.Name}' opened with Project ID: {ViewModel.CurrentProject.ProjectId}");

                }

                // The load time in whole milliseconds is the analytics value, and isUserActivity
                // is false because no user action triggered the event. This line is skipped when
                // the handler returns early, and runs even when the sender was not an Application.
                Track("PRIRAVIO for Revit", "Load Time", RevitApp.UIApplication.ActiveUIDocument.Document.Title, (int)_stopwatch.Elapsed.TotalMilliseconds, null, null, false);

                // Resynchronizes _isShown with the pane's actual visibility after Revit may have
                // changed panes during the open.
                _isShown = ToggleCommand.IsPanelShown();

            }
            catch (Exception ex)
            {
                LOG.Error(ex);

            }
            finally
            {
                RevitApp.IsDocumentOpening = false;
                if (addPanelState)
                {
                    CheckOpenPanel();
                }
            }
        }

        /// <summary>
        /// Restores the pane after a document loads. This happens only when the saved state says it
        /// was shown, it is not currently shown, and the desktop application is installed. For
        /// example, saved true, shown false and installed true shows this pane and then the Project
        /// Browser pane. If any condition fails, nothing changes.
        /// </summary>
        private static void CheckOpenPanel()
        {
            try
            {
                bool shown = ToggleCommand.IsPanelShown();
                if (ToggleCommand.GetSavedPanelState() && !shown && AvailDesktop.IsAvailDesktopInstalled())
                {
                    ToggleCommand.ShowDockablePane(RevitApp.UIApplication);
                    RevitApp.UIApplication.GetDockablePane(DockablePanes.BuiltInDockablePanes.ProjectBrowser).Show();
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Shows this plugin's dockable pane; failures are logged.
        /// </summary>
        private void OnOpenProjectNavigator()
        {

            try
            {
                ToggleCommand.ShowDockablePane(RevitApp.UIApplication);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Applies model edits to the tracked project: added element ids become new list items,
        /// modified ids refresh titles, and deleted ids are removed or trigger instance-list
        /// rebuilds. Nothing happens before any view is current or while a document is opening or
        /// syncing, because the project may not be set up yet or is being rebuilt.
        /// </summary>
        private void Application_DocumentChanged(object sender, Autodesk.Revit.DB.Events.DocumentChangedEventArgs e)
        {
            try
            {
                if (e.IsCancelled() || !e.IsValidObject)
                {
                    return;
                }

                var application = sender as Autodesk.Revit.ApplicationServices.Application;
                if (application != null)
                {
                    RevitApp.UIApplication = new UIApplication(application);
                    if (ViewModel.CurrentActiveView == null ||
                        RevitApp.IsDocumentOpening)
                    {
                        return;
                    }

                    var document = e.GetDocument();
                    if (ViewModel.CurrentProject == null)
                    {
                        return;
                    }

                    if (ViewModel.TryGetActiveProject(document, out var projectViewModel))
                    {
                        // Order matters: additions first, then title updates, then removals, so an
                        // element reported in several lists ends in the state of its last
                        // operation.
                        AddListItems(document, projectViewModel, e.GetAddedElementIds());
                        UpdateListItems(document, projectViewModel, e.GetModifiedElementIds());
                        RemoveListItems(document, projectViewModel, e.GetDeletedElementIds());
                    }
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }

        }

        private void Application_DocumentSavingAs(object sender, DocumentSavingAsEventArgs e)
        {
            try
            {
                if (!e.IsCancelled())
                {
                    if (e.IsValidObject)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// After a save-as of the document that owns the current view, the project is re-identified
        /// and rebuilt by UpdateDocumentSavedAs. The handler skips this while a document is opening
        /// or while the plugin itself is creating a new document, because those flows set up the
        /// project themselves.
        /// </summary>
        private void Application_DocumentSavedAs(object sender, DocumentSavedAsEventArgs e)
        {
            try
            {
                if (e.IsCancelled() ||
                    !e.IsValidObject)
                {
                    return;
                }

                var application = sender as Autodesk.Revit.ApplicationServices.Application;
                if (application != null)
                {
                    RevitApp.UIApplication = new UIApplication(application);
                    if (ViewModel.CurrentActiveView == null ||
                        RevitApp.IsDocumentOpening ||
                        RevitApp.IsAvailCreatingNewDocument)
                    {
                        return;
                    }

                    // Only the document behind the current view is handled; a save-as of a
                    // background document leaves its project as it was.
                    if (ViewModel.CurrentActiveView.Document.Equals(e.Document))
                    {
                        UpdateDocumentSavedAs(e.Document);
                    }
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// After a plain save of the document behind the current view, its registered project is
        /// pushed through SyncProject. Saves during open or sync are skipped by the flag check.
        /// </summary>
        private void Application_DocumentSaved(object sender, DocumentSavedEventArgs e)
        {
            try
            {
                if (e.IsCancelled() ||
                    !e.IsValidObject)
                {
                    return;
                }

                var application = sender as Autodesk.Revit.ApplicationServices.Application;
                if (application != null)
                {
                    RevitApp.UIApplication = new UIApplication(application);
                    if (ViewModel.CurrentActiveView == null ||
                        RevitApp.IsDocumentOpening)
                    {
                        return;
                    }

                    if (ViewModel.CurrentActiveView.Document.Equals(e.Document) &&
                        ViewModel.TryGetActiveProject(e.Document, out var projectViewModel))
                    {
                        SyncProject(projectViewModel, e.Document);
                    }
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Follows the user's view changes: switching to a view in another document makes that
        /// document's project current, or sets one up, and the new view is recorded as recently
        /// viewed. IsActivatingView guards against re-entry, and the double-click and open-all
        /// handlers set it to suppress this handler while they switch views. Any early return still
        /// runs the finally block, which clears IsActivatingView and busy.
        /// </summary>
        private void Application_ViewActivated(object sender, ViewActivatedEventArgs e)
        {
            try
            {
                if (RevitApp.IsActivatingView)
                {
                    return;
                }

                RevitApp.IsActivatingView = true;

                if (e.IsCancelled() || e.Document == null)
                {
                    return;
                }

                UIApplication uiApplication = null;

                // The event sender may be either the database Application or a UIApplication, so
                // both are turned into a UIApplication; any other sender ends the handler.
                var application = sender as Autodesk.Revit.ApplicationServices.Application;
                if (application != null)
                {
                    uiApplication = new UIApplication(application);
                }
                else if (sender is UIApplication uiSender)
                {
                    uiApplication = uiSender;
                }

                if (uiApplication == null)
                {
                    return;
                }

                // Only a switch between two different documents changes the current project. When
                // PreviousActiveView is null, for example for the first view after an open, this
                // block is skipped.
                if (e.PreviousActiveView != null && !e.PreviousActiveView.Document.Equals(e.CurrentActiveView.Document))
                {
                    RevitApp.UIApplication = uiApplication;

                    var document = uiApplication.ActiveUIDocument.Document;

                    if (ViewModel.TryGetActiveProject(document, out var activeProject))
                    {
                        // Busy is set while switching to a project that already exists; the
                        // finally block clears it.
                        SetBusy();
                        ViewModel.CurrentProject = activeProject;
                    }
                    else if (!RevitApp.IsDocumentOpening)
                    {
                        var projectViewModel = new ProjectViewModel();
                        UpdateActiveDocument(RevitApp.UIApplication, projectViewModel);
                    }
                }

                // When the plugin is creating a new document, the project is set up again and the
                // view recorded. Otherwise, outside document opening, the view is recorded and
                // becomes CurrentActiveView. During opening, DocumentOpened does that work
                // instead.
                if (RevitApp.IsAvailCreatingNewDocument)
                {
                    var projectViewModel = new ProjectViewModel();
                    UpdateActiveDocument(RevitApp.UIApplication, projectViewModel);

                    UpdateDatabaseElement(RevitApp.UIApplication, e.CurrentActiveView);
                }
                else if (!RevitApp.IsDocumentOpening)
                {
                    UpdateDatabaseElement(RevitApp.UIApplication, e.CurrentActiveView);
                    ViewModel.CurrentActiveView = e.CurrentActiveView;
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                RevitApp.IsActivatingView = false;

                SetNotBusy();
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread, as System.Timers.Timer does without a synchronizing
        /// object. It checks the installed-programs list for the desktop application's display name
        /// and stops the timer once the program is found. Until then it keeps polling at the
        /// interval set in InitializeTimers.
        /// </summary>
        private void OnPriravioInstalledTimerElapsed(Object source, ElapsedEventArgs e)
        {
            try
            {
                ViewModel.IsAvailInstalled = AVAIL.UI.Core.Helpers.Utils.IsProgramInstalled(AvailDesktop.DISPLAY_NAME);
                if (ViewModel.IsAvailInstalled)
                {
                    _priravioInstalledTimer.Stop();
                }
            }
            catch (Exception ex)
            {
                LOG.Error("OnPriravioInstalledTimerElapsed ERROR", ex);
            }
        }

        /// <summary>
        /// Sends the project to RevitDocumentClient.SyncProject and logs the elapsed time, but only
        /// for projects whose RevitFileType is Project. A null view model does not throw, because
        /// the ?. makes the comparison false.
        /// </summary>
        private void SyncProject(ProjectViewModel activeViewModel, Document document, bool syncInstances = false)
        {
            if (activeViewModel?.RevitFileType == RevitFileType.Project)
            {
                var stopwatch = new Stopwatch();
                stopwatch.Start();
                RevitDocumentClient.SyncProject(activeViewModel);
                stopwatch.Stop();
                LOG.Info($"Document '{activeViewModel.Name}' synced Elements with Project ID: {activeViewModel.ProjectId} took {stopwatch.Elapsed}");
            }
        }

        /// <summary>
        /// Re-identifies a document after save-as: its old project entry is removed and, if it
        /// carries a stored project id, that id is replaced with a new GUID under the
        /// PRIRAVIO_PROJECT_ID key. A new project is then set up, which reads the fresh id, and the
        /// active view is recorded and synced. The saved copy therefore no longer shares the id of
        /// the file it came from.
        /// </summary>
        private void UpdateDocumentSavedAs(Document document)
        {
            ViewModel.RemoveProject(document);

            if (AvailRevitSchema.TryGetProjectId(document, out Guid projectId))
            {
                RevitProjectStorage.Update(document, "PRIRAVIO_PROJECT_ID", System.Guid.NewGuid());
            }

            // Must come after the storage update, because SetupProjectDatabase reads the project
            // id from the document during this setup.
            var projectViewModel = new ProjectViewModel();
            UpdateActiveDocument(RevitApp.UIApplication, projectViewModel);

            UpdateDatabaseElement(RevitApp.UIApplication, document.ActiveView);
            SyncProject(ViewModel.CurrentProject, document);
        }

        /// <summary>
        /// Moves the view's UniqueId into the recently-viewed list, keyed by the current project's
        /// id as a string, and rebuilds the project's recent items from the updated list.
        /// CurrentProject must already point at the right project. Any failure is logged and leaves
        /// the recent list unchanged.
        /// </summary>
        private void UpdateDatabaseElement(UIApplication application, Autodesk.Revit.DB.View currentActiveView)
        {
            try
            {
                var projectId = ViewModel.CurrentProject.ProjectId.ToString();
                RecentViewsManager.UpdateRecentView(projectId, currentActiveView.UniqueId);

                var recentEntries = RecentViewsManager.GetRecentViews(projectId);

                ViewModel.CurrentProject.ProjectData.BuildRecentItems(recentEntries);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Does nothing when there is no active UI document, so the project is not registered in
        /// that case. Otherwise it records the active view and runs SetupProject with the captured
        /// document type. It then assigns the project id, which must come before
        /// SetupRecentlyViewed because recent views are keyed by that id, and finally registers the
        /// project against the active document.
        /// </summary>
        private void UpdateActiveDocument(UIApplication application, ProjectViewModel currentProject, bool isNewSetup = true)
        {
            if (application.ActiveUIDocument == null) return;

            var stopwatch = new Stopwatch();
            stopwatch.Start();

            ViewModel.CurrentActiveView = application.ActiveUIDocument.ActiveView;

            currentProject.SetupProject(application, _createdDocumentType, isNewSetup);
            SetupProjectDatabase(application, currentProject);
            SetupRecentlyViewed(application, currentProject);

            ViewModel.AddProject(application.ActiveUIDocument.Document, currentProject);

            stopwatch.Stop();
            LOG.Info($"Setup Document '{currentProject.Name}' with Project ID {currentProject.ProjectId} took {stopwatch.Elapsed}");
        }

        /// <summary>
        /// Copies the stored project id into the view model. The value TryGetProjectId writes to
        /// its out parameter is assigned even when the call returns false.
        /// </summary>
        private void SetupProjectDatabase(UIApplication application, ProjectViewModel currentProject)
        {
            AvailRevitSchema.TryGetProjectId(application.ActiveUIDocument.Document, out Guid projectId);
            currentProject.ProjectId = projectId;
        }

        /// <summary>
        /// Wires the install-check handler and starts polling; the interval is in milliseconds, so
        /// checks run every 16 seconds until OnPriravioInstalledTimerElapsed stops the timer.
        /// </summary>
        private void InitializeTimers()
        {
            _priravioInstalledTimer.Elapsed += OnPriravioInstalledTimerElapsed;
            _priravioInstalledTimer.Interval = 16000;
            _priravioInstalledTimer.Enabled = true;
            _priravioInstalledTimer.Start();
        }

        private void OnStartDrag(UIApplication application, IList items)
        {
            try
            {
                StartDrag(application, items);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Starts a Revit drag-and-drop of the first selected item, with a ProjectDropHandler that
        /// uses PluginService. An empty list throws at items[0], which OnStartDrag logs. For a
        /// family type, analytics reports the parent family's title and id instead of the type's
        /// own. For example, dragging a type under a family with id 42 reports category set to the
        /// family title and element id 42.
        /// </summary>
        private void StartDrag(UIApplication application, IList items)
        {
            // The current view is recorded before the drag, since the drop happens in whatever
            // view is active.
            ViewModel.CurrentActiveView = application.ActiveUIDocument.ActiveView;

            var viewModel = new ProjectDropHandler(PluginService);
            if (items[0] is ItemViewModel item)
            {
                LOG.Debug($"StartDrag - DoDragDrop Called on {item.ItemTitle}");

                var category = item.ItemTitle;
                var id = item.Id;
                if (item.ItemType == ItemType.FamilyType)
                {
                    category = item.Parent.ItemTitle;
                    id = item.Parent.Id;
                }

                // ITEM_TYPE_MAPPING must contain the item's type; a missing key throws before
                // DoDragDrop and the drag does not start.
                Track(Mappings.ITEM_TYPE_MAPPING[item.ItemType], "Drag", item.ItemTitle, 1, category, null, true, id);

                UIApplication.DoDragDrop(new object[] { item }, viewModel);
            }
        }

        /// <summary>
        /// Drops projects whose documents are no longer open, then sets up the requested project
        /// again unless it was one of those dropped. The opening flag and busy state keep other
        /// handlers and commands idle meanwhile, and both are cleared in finally. For example, with
        /// three tracked projects, one of which belongs to a closed document, that one is removed
        /// and the requested project is set up again with isNewSetup false.
        /// </summary>
        private void OnRefreshActiveProject(UIApplication application, ProjectViewModel projectViewModel)
        {
            try
            {
                SetBusy();
                RevitApp.IsDocumentOpening = true;

                var openDocuments = application.GetAllOpenDocuments().Cast<Document>();
                var activeProjects = new List<ProjectViewModel>();
                foreach (var project in ViewModel.ActiveProjects)
                {
                    // Document equality decides whether a tracked project still has an open
                    // document.
                    if (!openDocuments.Any(x => x.Equals(project.Document)))
                    {
                        activeProjects.Add(project);
                    }
                }

                var removeProject = activeProjects.Contains(projectViewModel);
                foreach (var project in activeProjects)
                {
                    ViewModel.RemoveProject(project);
                }

                if (!removeProject)
                {
                    UpdateActiveDocument(RevitApp.UIApplication, projectViewModel, false);
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                SetNotBusy();
                RevitApp.IsDocumentOpening = false;
            }
        }

        /// <summary>
        /// Brings a project forward. The loop finds the first open document whose registered
        /// project has the requested id, provided that project has recent views. It then prefers
        /// the most recent non-schedule view that contains elements, shows those elements while
        /// keeping the view's zoom, and may switch to an earlier recent view afterwards. If nothing
        /// can be shown, it opens the document by path. After the loop, CurrentProject is aligned
        /// with whatever document is active.
        /// </summary>
        private void OnActivateProject(UIApplication application, ProjectViewModel projectViewModel)
        {
            try
            {
                foreach (var analysedDocument in application.Application.Documents.Cast<Document>())
                {
                    try
                    {
                        var analysedApplication = new UIApplication(analysedDocument.Application);
                        // Recent views are looked up by the requested project's id, not by the
                        // document's, so documents belonging to other projects are skipped by the
                        // id comparison below.
                        var analysedRecentViews = RecentViewsManager.GetRecentViews(projectViewModel.ProjectId.ToString());
                        var hasProject = ViewModel.TryGetActiveProject(analysedDocument, out var analysedProject);
                        if ((analysedRecentViews.FirstOrDefault() == null) || (!hasProject) || (analysedProject.ProjectId != projectViewModel.ProjectId))
                        {
                            continue;
                        }

                        // View types that cannot serve as navigation targets: browsers, reports,
                        // internal views and legends, which are excluded along with templates.
                        var invalidTypes = new List<ViewType>()
                            {
                                ViewType.Undefined,
                                ViewType.ProjectBrowser,
                                ViewType.Report,
                                ViewType.SystemBrowser,
                                ViewType.CostReport,
                                ViewType.LoadsReport,
                                ViewType.PresureLossReport,
                                ViewType.Internal,
                                ViewType.Legend
                            };

                        var availableViews = analysedDocument.GetViews(x => !x.IsTemplate && !invalidTypes.Contains(x.ViewType));
                        // With no usable view, a document that has been saved to disk is opened
                        // and activated from its path.
                        if (!availableViews.Any() && !string.IsNullOrEmpty(analysedDocument.PathName))
                        {
                            application.OpenAndActivateDocument(analysedDocument.PathName);
                        }
                        else
                        {
                            Autodesk.Revit.DB.View nonSelectableView = null;
                            Autodesk.Revit.DB.View firstView = null;
                            ICollection<ElementId> elementIds = new List<ElementId>();

                            var viewsToNavigate = new List<Autodesk.Revit.DB.View>();
                            // The list keeps recent-views order, so earlier entries are preferred.
                            foreach (var recentView in analysedRecentViews)
                            {
                                var view = availableViews.FirstOrDefault(x => x.UniqueId == recentView.UniqueId);
                                if (view != null)
                                {
                                    viewsToNavigate.Add(view);
                                }
                            }

                            // Picks the first non-schedule recent view with elements. The first
                            // recent view that fails that test becomes nonSelectableView. For
                            // example, for recent views [ScheduleA, Plan1 with elements],
                            // ScheduleA becomes nonSelectableView and Plan1 firstView.
                            foreach (var view in viewsToNavigate)
                            {
                                var elems = analysedDocument.GetElementIds(view);
                                if (view.ViewType != ViewType.Schedule && elems.Any())
                                {
                                    elementIds = elems;
                                    firstView = view;
                                    break;
                                }

                                if (nonSelectableView == null)
                                {
                                    nonSelectableView = view;
                                }
                            }


                            // Fallback when no recent view qualifies: the first available view
                            // with any elements, which may be a schedule.
                            if (!elementIds.Any())
                            {
                                firstView = availableViews.FirstOrDefault(x => analysedDocument.GetElementIds(x).Any());
                                if (firstView != null)
                                {
                                    elementIds = analysedDocument.GetElementIds(firstView);
                                }
                            }

                            if (elementIds.Any())
                            {
                                var uiDocument = new UIDocument(analysedDocument);
                                // The zoom can be kept only when the chosen view is already open
                                // as a UI view.
                                var openView = uiDocument.GetOpenUIViews().FirstOrDefault(x => x.ViewId == firstView.Id);
                                UIView firstOpenNonSelectableView = null;
                                if (nonSelectableView != null)
                                {
                                    firstOpenNonSelectableView = uiDocument.GetOpenUIViews().FirstOrDefault(x => x.ViewId == nonSelectableView.Id);
                                }

                                if (openView != null)
                                {
                                    IList<XYZ> zoomCorners;

                                    // Schedule views get two null corners, so the zoom restore
                                    // below is skipped for them.
                                    if (analysedDocument.GetView(x => x.Id == openView.ViewId).ViewType == ViewType.Schedule)
                                    {
                                        zoomCorners = new List<XYZ>() { null, null };
                                    }
                                    else
                                    {
                                        zoomCorners = openView.GetZoomCorners();
                                    }

                                    // ShowElements can change the visible region, so the zoom
                                    // corners were captured beforehand and are reapplied after
                                    // Revit processes the change.
                                    uiDocument.ShowElements(elementIds);

                                    // Application.DoEvents pumps the Windows Forms message queue,
                                    // letting Revit finish the ShowElements update before the zoom
                                    // is applied.
                                    System.Windows.Forms.Application.DoEvents();
                                    if (zoomCorners.Any(x => x != null))
                                    {
                                        openView.ZoomAndCenterRectangle(zoomCorners[0], zoomCorners[1]);
                                    }


                                    if (firstOpenNonSelectableView != null)
                                    {
                                        // Hide the Annotations and Legends by activating the second (non-selectable view)
                                        uiDocument.ActiveView = nonSelectableView;
                                    }
                                    RevitApp.UIApplication.ActiveUIDocument.RefreshActiveView();
                                }
                                else
                                {
                                    uiDocument.ShowElements(elementIds);
                                    // When the target view is not open, the elements are shown
                                    // without any zoom handling.
                                    uiDocument.RefreshActiveView();
                                }
                            }
                            else if (!string.IsNullOrEmpty(analysedDocument.PathName))
                            {
                                application.OpenAndActivateDocument(analysedDocument.PathName);
                            }
                        }

                        // The loop stops after the first matching document, even when nothing
                        // could be shown. An exception inside one document is logged and skips
                        // this break, so the loop moves on to the next open document.
                        break;
                    }
                    catch (Exception ex)
                    {
                        LOG.Error(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }


            // Runs after the activation attempt so the navigator's current project follows the
            // document Revit ended on; the assignment is skipped when it already matches.
            try
            {
                if (application.ActiveUIDocument == null ||
                    application.ActiveUIDocument.Document == null)
                {
                    return;
                }

                if (ViewModel.TryGetActiveProject(application.ActiveUIDocument.Document,
                        out var activeProject) &&
                    ViewModel.CurrentProject != activeProject)
                {
                    ViewModel.CurrentProject = activeProject;
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }

        }


        /// <summary>
        /// Applies single selection: the previous SelectedItem and any other selected list items
        /// are deselected, and the clicked item, the first in the list, becomes SelectedItem.
        /// Instance lists are built for expanded items and for groups, assemblies, schedules and
        /// links, which list instances without being expanded. The context menu is then rebuilt for
        /// the item.
        /// </summary>
        private void OnClick(UIApplication application, IList items)
        {
            try
            {
                var item = items.Cast<ItemViewModel>().FirstOrDefault();
                if (ViewModel.CurrentProject.SelectedItem != null && ViewModel.CurrentProject.SelectedItem != item)
                {
                    ViewModel.CurrentProject.SelectedItem.IsSelected = false;
                }
                foreach (var selectedItem in ViewModel.CurrentProject.ProjectData.SelectedListItems.Cast<ItemViewModel>().Where(x => x != item))
                {
                    selectedItem.IsSelected = false;
                }
                ViewModel.CurrentProject.SelectedItem = item;


                if (item.IsExpanded ||
                    item.ItemListType == ItemListType.Groups ||
                    item.ItemListType == ItemListType.Assemblies ||
                    item.ItemListType == ItemListType.Schedules ||
                    item.ItemListType == ItemListType.Links)
                {
                    ViewModel.CurrentProject.BuildInstancesList(application, item);
                }

                View.BuildContextMenu(item, ViewModel.CurrentProject);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Clears the selection and rebuilds the context menu for the project without an item; it
        /// does nothing when no project is current.
        /// </summary>
        private void OnDeselect(UIApplication application, IList items)
        {
            try
            {
                if (ViewModel.CurrentProject == null)
                {
                    return;
                }

                ViewModel.CurrentProject.SelectedItem = null;
                View.BuildContextMenu(ViewModel.CurrentProject);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }

        }


        /// <summary>
        /// Sets IsActivatingView while the loop switches views, so Application_ViewActivated leaves
        /// the project state alone; the finally block clears it.
        /// </summary>
        private void OnOpenAllInstances(UIApplication application, IList items)
        {
            try
            {
                RevitApp.IsActivatingView = true;
                OpenAllInstances(application, items.Cast<ItemViewModel>());
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                RevitApp.IsActivatingView = false;
            }

        }

        /// <summary>
        /// For each instance item with an owner view, it activates that view, records it as recent,
        /// selects the instance and shows it. Items without an owner view, or that are not
        /// instances, are skipped. Each later item replaces the earlier selection, so the user ends
        /// in the last item's view with only that instance selected.
        /// </summary>
        private void OpenAllInstances(UIApplication application, IEnumerable<ItemViewModel> items)
        {
            foreach (var item in items)
            {
                if (item is InstanceItemViewModel instanceViewModel)
                {
                    if (instanceViewModel.OwnerViewId != ElementId.InvalidElementId)
                    {
                        var ownerView = application.ActiveUIDocument.Document.GetView(x => x.Id == instanceViewModel.OwnerViewId);
                        if (ownerView != null)
                        {
                            application.ActiveUIDocument.ActiveView = ownerView;
                            UpdateDatabaseElement(application, ownerView);
                            application.ActiveUIDocument.Selection.SetElementIds(new List<ElementId>() { instanceViewModel.Id });
                            application.ActiveUIDocument.ShowElements(instanceViewModel.Id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same guard pattern as OnOpenAllInstances: the view switches inside DoubleClick are
        /// hidden from Application_ViewActivated, and the finally block clears the flag.
        /// </summary>
        private void OnDoubleClick(UIApplication application, ItemViewModel item)
        {
            try
            {
                RevitApp.IsActivatingView = true;
                DoubleClick(application, item);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                RevitApp.IsActivatingView = false;
            }

        }

        /// <summary>
        /// Handles a double click by item kind. An instance is opened in its owner view, or its
        /// level's plan view, and selected. A view, sheet, schedule, drafting view or legend is
        /// activated. A family toggles expansion. A type, group or assembly is selected via a
        /// temporary view switch. A Revit link offers reload, unload or open, and other link items
        /// open the instance navigator. Every non-instance branch ends with an analytics event.
        /// </summary>
        private void DoubleClick(UIApplication application, ItemViewModel item)
        {
            if (item is InstanceItemViewModel instanceViewModel)
            {
                if (!instanceViewModel.IsSelected)
                {
                    instanceViewModel.IsSelected = true;
                }

                var setActivationState = false;
                Autodesk.Revit.DB.View ownerView = null;
                if (instanceViewModel.OwnerViewId != ElementId.InvalidElementId)
                {
                    ownerView = application.ActiveUIDocument.Document.GetView(x => x.Id == instanceViewModel.OwnerViewId);
                }
                else if (instanceViewModel.LevelId != ElementId.InvalidElementId)
                {
                    // Without an owner view, the instance falls back to the plan view of its
                    // level.
                    ownerView = application.ActiveUIDocument.Document.GetPlanViewByLevelId(instanceViewModel.LevelId);
                }

                if (ownerView != null)
                {
                    application.ActiveUIDocument.ActiveView = ownerView;
                    UpdateDatabaseElement(application, ownerView);
                    setActivationState = true;
                }

                // The guard stays set only when a view was switched here. If no owner or level
                // view was found, the flag is cleared, and any view change made by ShowElements
                // below goes through Application_ViewActivated as usual.
                RevitApp.IsActivatingView = setActivationState;
                application.ActiveUIDocument.Selection.SetElementIds(new List<ElementId>() { instanceViewModel.Id });
                application.ActiveUIDocument.ShowElements(instanceViewModel.Id);

                if (instanceViewModel.HasInstances)
                {
                    // Analytics names the grandparent node as the element. For an instance that is
                    // the family above its type node, so Parent and Parent.Parent must both be
                    // present.
                    Track(Mappings.ITEM_TYPE_MAPPING[item.ItemType], "Navigate Instance", item.ItemTitle, 1, item.Parent.Parent.ItemTitle, null, true, item.Parent.Parent.Id);
                }
            }
            else
            {
                // Item types that are themselves views; they are activated directly, and the same
                // set also picks candidate views in the type branch below.
                var viewTypes = new[] { ItemType.DraftingView, ItemType.View, ItemType.Sheet, ItemType.Schedule, ItemType.Legend };
                var category = item.ItemTitle;
                var id = item.Id;
                if (viewTypes.Contains(item.ItemType))
                {
                    var element = application.ActiveUIDocument.Document.GetElement(item.Id);
                    if (element != null)
                    {

                        if (element is Autodesk.Revit.DB.View view)
                        {
                            application.ActiveUIDocument.ActiveView = view;
                            ViewModel.CurrentActiveView = view;
                            UpdateDatabaseElement(RevitApp.UIApplication, view);
                        }
                    }
                }
                else if (item.ItemType == ItemType.Family)
                {
                    item.IsExpanded = !item.IsExpanded;
                }
                else if (item.ItemType == ItemType.FamilyType || item.ItemType == ItemType.SystemFamily || item.ItemType == ItemType.Group || item.ItemType == ItemType.Assembly)
                {
                    if (item.ItemType == ItemType.FamilyType)
                    {
                        category = item.Parent.ItemTitle;
                        id = item.Parent.Id;
                    }

                    // To select a type, group or assembly, another non-schedule view listed in the
                    // navigator is activated. A view not yet open is preferred; moveViews records
                    // whether such a view was found. The item is then selected, and
                    // CloseInactiveViews is posted, which Revit runs after this external event
                    // returns.
                    var openViews = application.ActiveUIDocument.GetOpenUIViews().ToList();

                    var itemViews = ViewModel.CurrentProject.ProjectData.Where(x => viewTypes.Contains(x.ItemType));
                    var views = application.ActiveUIDocument.Document.GetViews();

                    var activeView = views.FirstOrDefault(x => x.Id == application.ActiveUIDocument.ActiveView.Id);
                    var moveViews = true;
                    // A candidate must differ from the active view, not be a schedule, and appear
                    // among the navigator's view items. With views [Active, Plan2 (open), Plan3
                    // (closed)], Plan3 is chosen and moveViews stays true. With Plan3 absent,
                    // Plan2 is chosen and moveViews becomes false.
                    var firstAvailable = views.Where(x => x.ViewType != ViewType.Schedule && x.Id != activeView.Id && itemViews.Any(y => y.Id == x.Id)).FirstOrDefault(x => !openViews.Any(y => y.ViewId == x.Id));
                    if (firstAvailable == null)
                    {
                        firstAvailable = views.Where(x => x.ViewType != ViewType.Schedule && x.Id != activeView.Id && itemViews.Any(y => y.Id == x.Id)).FirstOrDefault();
                        moveViews = false;
                    }

                    application.ActiveUIDocument.ActiveView = firstAvailable;
                    application.ActiveUIDocument.Selection.SetElementIds(new List<ElementId>() { item.Id });

                    var id2 = RevitCommandId.LookupPostableCommandId(PostableCommand.CloseInactiveViews);
                    if (application.CanPostCommand(id2))
                    {
                        application.PostCommand(id2);
                    }

                    // When an unopened view was opened just for the selection and the starting
                    // view was not a schedule, that view's UI window is closed again.
                    if (moveViews)
                    {
                        if (activeView.ViewType != ViewType.Schedule)
                        {
                            var previousView = application.ActiveUIDocument.GetOpenUIViews().FirstOrDefault(x => x.ViewId == firstAvailable.Id);
                            if (previousView != null)
                            {
                                previousView.Close();
                            }
                        }
                    }
                }
                else if (item.ItemType == ItemType.Links)
                {
                    // Only an actual Revit link type gets the dialog; other link entries, such as
                    // CAD or image links, fall through to the instance navigator when they have
                    // instances.
                    if (application.ActiveUIDocument.Document.GetElement(item.Id) is RevitLinkType linkType)
                    {
                        var fileReference =
                            ExternalFileUtils.GetExternalFileReference(application.ActiveUIDocument.Document,
                                linkType.Id);
                        if (fileReference != null)
                        {
                            var modelPath = fileReference.GetAbsolutePath();
                            if (modelPath != null)
                            {
                                var dialog = new TaskDialog("Revit Link")
                                {
                                    MainInstruction = item.ItemTitle,
                                    MainContent = string.Empty
                                };

                                // A loaded link offers Reload, Unload, and Unload and Open. An
                                // unloaded link offers Reload and Open. Cancel is the default in
                                // both.
                                if (RevitLinkType.IsLoaded(application.ActiveUIDocument.Document, linkType.Id))
                                {
                                    dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, "Reload");
                                    dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, "Unload");
                                    dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink3, "Unload and Open in Revit");
                                    dialog.CommonButtons = TaskDialogCommonButtons.Cancel;
                                    dialog.DefaultButton = TaskDialogResult.Cancel;

                                    var result = dialog.Show();
                                    if (result == TaskDialogResult.CommandLink1)
                                    {
                                        linkType.Reload();
                                    }

                                    if (result == TaskDialogResult.CommandLink2)
                                    {
                                        // In a workshared model the link is unloaded only for this
                                        // user, through UnloadLocally; otherwise Unload changes
                                        // the link for everyone using the file.
                                        if (application.ActiveUIDocument.Document.IsWorkshared)
                                        {
                                            linkType.UnloadLocally(null);
                                        }
                                        else
                                        {
                                            linkType.Unload(null);
                                        }
                                    }
                                    else if (result == TaskDialogResult.CommandLink3)
                                    {
                                        if (application.ActiveUIDocument.Document.IsWorkshared)
                                        {
                                            linkType.UnloadLocally(null);
                                        }
                                        else
                                        {
                                            linkType.Unload(null);
                                        }

                                        // The link's model is opened from its absolute path with
                                        // AllowOpeningLocalByWrongUser set, and becomes the active
                                        // document.
                                        application.OpenAndActivateDocument(modelPath, new OpenOptions() { AllowOpeningLocalByWrongUser = true }, true);
                                    }
                                }
                                else
                                {
                                    dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, "Reload");
                                    dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, "Open in Revit");
                                    dialog.CommonButtons = TaskDialogCommonButtons.Cancel;
                                    dialog.DefaultButton = TaskDialogResult.Cancel;

                                    var result = dialog.Show();
                                    if (result == TaskDialogResult.CommandLink1)
                                    {
                                        linkType.Reload();
                                    }
                                    else if (result == TaskDialogResult.CommandLink2)
                                    {
                                        application.OpenAndActivateDocument(modelPath, new OpenOptions() { AllowOpeningLocalByWrongUser = true }, true);
                                    }
                                }
                            }
                        }
                    }
                    else if (item.HasInstances)
                    {
                        ViewModel.CurrentProject.OpenInstanceNavigator(application, item);
                    }
                }

                // Reported for every non-instance double click. For a family type, the category
                // and id are the parent family's; otherwise they are the item's own.
                Track(Mappings.ITEM_TYPE_MAPPING[item.ItemType], "Double Click", item.ItemTitle, 1, category, null, true, id);
            }
        }

        /// <summary>
        /// Launches the desktop application; failures are logged.
        /// </summary>
        private void OnShowPriravioWindow(UIApplication application)
        {
            try
            {
                AvailDesktop.LaunchAvailDesktop();
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// If the desktop application is not installed, a modal notice is shown centred on screen.
        /// Otherwise the application is launched, and RestartAvailConnection is published with
        /// whether a process was obtained. The pane is then shown so the login state is visible.
        /// </summary>
        private void OnLogin(UIApplication application)
        {
            try
            {
                try
                {
                    if (!AvailDesktop.IsAvailDesktopInstalled())
                    {
                        var dlg = new AvailNotInstalledView();
                        dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        dlg.ShowDialog();
                    }
                    else
                    {
                        var process = AvailDesktop.LaunchAvailDesktop();
                        EventAggregator.GetEvent<Events.AvailEvents.RestartAvailConnection>().Publish(process != null);

                        // Make sure the panel is shown
                        ToggleCommand.ShowDockablePane(RevitApp.UIApplication);
                    }
                }
                catch (Exception ex)
                {
                    LOG.Error(ex);
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }


        }

        /// <summary>
        /// Forwards the current search text through PluginService only when LaunchAvailDesktop
        /// returns a process; otherwise the search is not sent.
        /// </summary>
        private void OnSearch()
        {
            try
            {
                var hasProcess = AvailDesktop.LaunchAvailDesktop() != null;
                if (hasProcess)
                {
                    PluginService.SendSearch(ViewModel.CurrentProject.ProjectData.TextSearch);
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Resets the current project's search; failures, including a missing current project, are
        /// logged.
        /// </summary>
        private void OnClearSearch()
        {
            try
            {
                ViewModel.CurrentProject.ClearSearch();
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Treats opening a parent as a double click on the parent node, so every DoubleClick
        /// branch applies to it. The parent is cast with as, so a parent of another type arrives as
        /// null.
        /// </summary>
        private void OnOpenParentItem(UIApplication application, ItemViewModel item)
        {
            try
            {
                if (item.Parent != null)
                {
                    DoubleClick(application, item.Parent as ItemViewModel);
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Rebuilds the project's recently-viewed items from the list stored under its project id,
        /// so ProjectId must be set before this runs.
        /// </summary>
        private void SetupRecentlyViewed(UIApplication application, ProjectViewModel currentProject)
        {
            try
            {
                var recentEntries = RecentViewsManager.GetRecentViews(currentProject.ProjectId.ToString());
                currentProject.ProjectData.BuildRecentItems(recentEntries);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }

        }

        /// <summary>
        /// Shows the combo box only while a family or system family tag is selected. Selecting the
        /// recently-viewed filter rebuilds and shows the recent list. Any other filter change hides
        /// the recent list and reapplies the element filters.
        /// </summary>
        private void OnElementFilterSelected(UIApplication application, ElementFilterViewModel filter)
        {
            try
            {
                ViewModel.CurrentProject.ProjectData.ShowComboBox = ViewModel.CurrentProject.ProjectData.TagListItems.Any(x => x.IsSelected && (x.Type == ItemType.Family || x.Type == ItemType.SystemFamily));
                if (filter.Type == ItemType.RecentlyViewed && filter.IsSelected)
                {
                    SetupRecentlyViewed(application, ViewModel.CurrentProject);
                    ViewModel.CurrentProject.ProjectData.ShowRecentlyViewed = true;
                }
                else
                {
                    ViewModel.CurrentProject.ProjectData.ShowRecentlyViewed = false;
                    ViewModel.CurrentProject.ProjectData.OnElementFilterSelected();
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        private void ClearCategoryFilters()
        {
            try
            {
                // Delegates clearing to the project data; failures are logged.
                ViewModel.CurrentProject.ProjectData.ClearCategoryFilters();
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        private void OnCategoryFilterSelected(UIApplication application)
        {
            try
            {
                // Reapplies category filters on the project data after a selection change.
                ViewModel.CurrentProject.ProjectData.OnCategoryFilterSelected();
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Refreshes the recent list only while it is visible, avoiding a rebuild for a hidden
        /// list.
        /// </summary>
        private void OnShowRecentlyViewed(UIApplication application)
        {
            try
            {
                if (ViewModel.CurrentProject.ProjectData.ShowRecentlyViewed)
                {
                    SetupRecentlyViewed(application, ViewModel.CurrentProject);
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Opens the instance navigator for the item only when RevitMessage.IsOverCurrentRevit()
        /// returns true; otherwise it returns without action.
        /// </summary>
        private void OnOpenChildItem(UIApplication application, ItemViewModel item)
        {
            try
            {
                if (!RevitMessage.IsOverCurrentRevit())
                {
                    return;
                }

                ViewModel.CurrentProject.OpenInstanceNavigator(application, item);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Builds a list item for each added element that still exists, and refreshes the element
        /// and general filters once when at least one item was built. For example, with five added
        /// ids where BuildItem returns an item for only one, the filters are refreshed a single
        /// time after the loop. Nothing happens for an empty id list or a null project.
        /// </summary>
        private void AddListItems(Document document, ProjectViewModel projectViewModel, IEnumerable<ElementId> elementIds)
        {
            if (!elementIds.Any() || projectViewModel == null)
            {
                return;
            }

            var invalidateFilters = false;

            foreach (var elementId in elementIds)
            {
                var element = document.GetElement(elementId);
                if (element == null)
                {
                    continue;
                }

                var item = projectViewModel.BuildItem(document, element);
                if (item != null && !invalidateFilters)
                {
                    invalidateFilters = true;
                }
            }

            if (invalidateFilters)
            {
                projectViewModel.ProjectData.RefreshElementFilters();
                projectViewModel.ProjectData.RefreshFilters();
            }
        }

        /// <summary>
        /// Refreshes the titles of list items whose elements were modified; ids without a matching
        /// item in ProjectData are skipped. Titles follow the element kind. A sheet becomes "number
        /// - name", for example "A101 - Plan". Schedules and drafting views use Name, other views
        /// use Title, and qualifying element types use "FamilyName: Name". Everything else uses
        /// Name.
        /// </summary>
        private void UpdateListItems(Document activeDocument, ProjectViewModel projectViewModel, IEnumerable<ElementId> elementIds)
        {
            if (!elementIds.Any() || !projectViewModel.ProjectData.Any())
            {
                return;
            }

            foreach (var elementId in elementIds)
            {
                var element = activeDocument.GetElement(elementId);
                if (element == null)
                {
                    continue;
                }

                var elementType = element as ElementType;
                // Only element types that are not family symbols, can be copied and have a
                // category get the "FamilyName: Name" title.
                var isValidElementType = elementType != null && !(elementType is FamilySymbol) && elementType.CanBeCopied && elementType.Category != null;

                var item = projectViewModel.ProjectData.FirstOrDefault(x => x.Id == elementId);
                if (item == null)
                {
                    continue;
                }

                var itemTitle = element.Name;
                if (element is ViewSheet sheet)
                {
                    itemTitle = sheet.SheetNumber + " - " + sheet.Name;
                }
                else if (element is ViewSchedule schedule)
                {
                    itemTitle = schedule.Name;
                }
                else if (element is ViewDrafting drafting)
                {
                    itemTitle = drafting.Name;
                }
                else if (element is Autodesk.Revit.DB.View view)
                {
                    itemTitle = view.Title;
                }
                else if (elementType != null && isValidElementType)
                {
                    itemTitle = elementType.FamilyName + ": " + elementType.Name;
                }

                item.ItemTitle = itemTitle;
            }
        }

        /// <summary>
        /// Processes deleted ids in four passes. It collects the items whose own id was deleted and
        /// repairs sheets that lost viewports. It rebuilds instance lists for family types,
        /// schedules and CAD or image links that listed a deleted instance. Only then does it
        /// remove the collected items and refresh filters. The early return after the rebuild
        /// passes skips only the removal, so instance lists are rebuilt even when no item was
        /// removed.
        /// </summary>
        private void RemoveListItems(Document document, ProjectViewModel projectViewModel, IEnumerable<ElementId> elementIds)
        {
            if (!elementIds.Any() || !projectViewModel.ProjectData.Any())
            {
                return;
            }

            var itemsToRemove = new List<ItemViewModel>();
            foreach (var item in projectViewModel.ProjectData.Where(x => elementIds.Contains(x.Id)))
            {
                itemsToRemove.Add(item);
            }

            // Viewport objects lie on sheets in the model
            foreach (var sheet in projectViewModel.ProjectData.Where(x => x.ItemType == ItemType.Sheet))
            {
                if (document.GetElement(sheet.Id) is ViewSheet viewSheet)
                {
                    // Sub-items whose viewport was deleted lose their viewport id and parent link
                    // before the sheet's views-on-sheet list is rebuilt from the live ViewSheet.
                    if (sheet.SubItemList.Any(y => elementIds.Contains(y.ViewportId)))
                    {
                        foreach (var subItem in sheet.SubItemList.Where(y => elementIds.Contains(y.ViewportId)))
                        {
                            subItem.ViewportId = null;
                            subItem.Parent = null;
                        }

                        projectViewModel.BuildViewsOnSheetList(viewSheet, sheet);
                    }
                }
            }


            // Only families with at least one type that has instances are checked, and only types
            // whose InstanceIds include a deleted id are rebuilt.
            foreach (var family in projectViewModel.ProjectData.Where(x => x.ItemType == ItemType.Family && x.Children.Any(y => y.HasInstances)))
            {
                if (document.GetElement(family.Id) is Family)
                {
                    foreach (var familyType in family.Children)
                    {
                        if (familyType.InstanceIds.Where(x => elementIds.Contains(x)).Any())
                        {
                            projectViewModel.BuildInstancesList(RevitApp.UIApplication, familyType);
                        }
                    }
                }
            }

            foreach (var schedule in projectViewModel.ProjectData.Where(x => x.ItemType == ItemType.Schedule && x.HasInstances))
            {
                if (document.GetElement(schedule.Id) is ViewSchedule)
                {
                    if (schedule.InstanceIds.Where(x => elementIds.Contains(x)).ToList().Any())
                    {
                        projectViewModel.BuildInstancesList(RevitApp.UIApplication, schedule);
                    }
                }
            }
            // Link instance lists are rebuilt only for CAD link types and image types that listed
            // a deleted instance.
            foreach (var link in projectViewModel.ProjectData.Where(x => x.ItemType == ItemType.Links && x.HasInstances))
            {
                var type = document.GetElement(link.Id);
                if (type is CADLinkType || type is ImageType)
                {
                    if (link.InstanceIds.Where(x => elementIds.Contains(x)).ToList().Any())
                    {
                        projectViewModel.BuildInstancesList(RevitApp.UIApplication, link);
                    }
                }

            }

            if (!itemsToRemove.Any())
            {
                return;
            }

            // Items are removed only after the passes above, which enumerate ProjectData; removing
            // during those loops would modify the collection being enumerated.
            var invalidateFilters = false;
            foreach (var item in itemsToRemove)
            {
                projectViewModel.ProjectData.Remove(item);
                invalidateFilters = true;
            }

            if (invalidateFilters)
            {
                projectViewModel.ProjectData.RefreshElementFilters();
                projectViewModel.ProjectData.RefreshFilters();
            }
        }

        /// <summary>
        /// Sends one analytics activity. Defaults are "Unknown" for the project number and name and
        /// an empty GUID string for the id. These are replaced from the active document and its
        /// project information, and failures while reading are ignored. A non-empty ProjectId on
        /// the current project overrides the id. For example, with project number "P-01", project
        /// name "Tower" and project id g, the activity gets ProjectNumber "P-01", ProjectName
        /// "Tower" and ProjectUniqueID g.
        /// </summary>
        private void Track(string category, string action, string label, int value = 1, string elementName = null, string custom = null, bool isUserActivity = true, ElementId elementId = null)
        {
            var document = RevitApp.UIApplication.ActiveUIDocument;
            var client = "Unknown";
            var fileName = "Unknown";
            var clientId = Guid.Empty.ToString();
            var fileType = DocumentType.NotALoadableType;
            try
            {
                if (document != null)
                {
                    // The document title is used first, then replaced by the project information
                    // name when project information exists.
                    fileName = document.Document.Title;
                    fileType = document.Document.GetDocumentType();
                    if (document.Document.ProjectInformation != null)
                    {
                        client = document.Document.ProjectInformation.Number;
                        clientId = document.Document.ProjectInformation.UniqueId;
                        fileName = document.Document.ProjectInformation.Name;
                    }
                }
            }
            catch
            {

            }

            if (ViewModel.CurrentProject != null && ViewModel.CurrentProject.ProjectId != Guid.Empty)
            {
                clientId = ViewModel.CurrentProject.ProjectId.ToString();
            }

            try
            {
                // A null label is sent as an empty string; the source mode is fixed for every
                // event from this presenter.
                var analytic = new PluginEventActivity(action, category, label ?? String.Empty, value, isUserActivity);
                analytic.SourceMode = "Navigation Mode";
                analytic.ProjectUniqueID = clientId;
                analytic.ProjectName = fileName;
                analytic.ProjectNumber = client;
                analytic.ElementName = elementName;
                analytic.PluginCustom = custom;

                analytic.SetCustomDimension(Dimension.ApplicationInstance, fileType.ToString());
                analytic.SetCustomDimension(Dimension.DocumentIfcGuid, document.GetIfcGuid());

                string elemId = null;
                // The element id is sent as its integer value in text form, or null when no id was
                // given.
                if (elementId != null)
                {
                    elemId = elementId.IntegerValue.ToString();
                }
                analytic.SetCustomDimension(Dimension.UserElementId, elemId);

                // Any failure while building or sending is logged with category, action, label and
                // value, and is not rethrown to the caller.
                PluginService.SendAnalytics(null, analytic);
            }
            catch (Exception ex)
            {
                LOG.Error($"Failed to send analytics event - C:{category} : A:{action} : L:{label} : V:{value} - ERROR ", ex);
            }
        }

        /// <summary>
        /// Marks the view model busy; callers pair it with SetNotBusy, usually in a finally block
        /// or a later event.
        /// </summary>
        private void SetBusy()
        {
            ViewModel.IsBusy = true;
        }

        private void SetNotBusy()
        {
            ViewModel.IsBusy = false;
        }

        #endregion
    }
}
