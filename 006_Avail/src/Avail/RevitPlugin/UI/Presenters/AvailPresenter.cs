/*
 * Presents a Revit dockable panel and keeps its view model in step with Revit and with the rest of
 * the plug-in. Construction wires the view model to the content-mode list presenter, hooks Revit
 * document, view and pane events, starts a polling timer, and subscribes to aggregator events.
 * Most of those subscriptions update the view model on the UI thread. Registered commands route
 * user actions to handlers, and the external-event commands receive a UIApplication. Document
 * opening and closing publish pre- and post-login change events around each transition, and the
 * pane's last known visibility is kept so the panel can be shown again when a document opens into
 * an empty session.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Timers;
using System.Windows.Input;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using AVAIL.UI.Core.Properties;
using Avail.RevitPlugin.UI.Commands;
using Avail.RevitPlugin.UI.Events;
using Avail.RevitPlugin.UI.Events.AnalyticsEvents;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Interfaces;
using AVAIL.Infrastructure.Interfaces;
using Avail.RevitPlugin.UI.ViewModels;
using Avail.RevitPlugin.UI.Views;
using AVAIL.UI.Core.Commands;
using AVAIL.UI.Core.Events;
using AVAIL.UI.Core.Helpers;
using AVAIL.UI.Core.Windows32;
using Hydrogen.Net.Core.Models.Analytics;
using Microsoft.Win32;
using AVAIL.Infrastructure.Events;
using Application = Autodesk.Revit.ApplicationServices.Application;
using ErrorDialog = AVAIL.UI.Core.Views.ErrorDialog;
using ThreadOption = AVAIL.Infrastructure.Events.ThreadOption;
using AvailCommands = AVAIL.UI.Core.Commands.AvailCommands;
using AvailEvents = Avail.RevitPlugin.UI.Events.AvailEvents;
using CoreEvents = AVAIL.UI.Core.Events.AvailEvents;
using IPluginService = Avail.RevitPlugin.UI.Interfaces.IPluginService;

namespace Avail.RevitPlugin.UI.Presenters
{
    /// <summary>
    /// The presenter for AVAIL
    /// </summary>
    // ReSharper disable once UnusedMember.Global
    public class AvailPresenter : 
        PresenterBase<AvailView, AvailViewModel>
    {

        #region Private Fields
        /// <summary>
        /// Polls for the installed desktop program and stops itself once it is found. Per
        /// System.Timers.Timer, Elapsed is raised on a thread-pool thread.
        /// </summary>
        private readonly System.Timers.Timer _availInstalledTimer = new System.Timers.Timer();

        /// <summary>
        /// Each handler is kept in a field so the same delegate instance can be detached later. The
        /// ViewActivated handler is removed after its first run and again in DocumentOpened.
        /// </summary>
        private EventHandler<DocumentOpeningEventArgs> _docOpeningHandler;
        private EventHandler<DocumentOpenedEventArgs> _docOpenedHandler;
        private EventHandler<DocumentClosingEventArgs> _docClosingHandler;
        private EventHandler<DocumentClosedEventArgs> _docClosedHandler;
        private EventHandler<ApplicationClosingEventArgs> _appClosingHandler;
        private EventHandler<ViewActivatedEventArgs> _viewActivatedHandler;
        private EventHandler<DockableFrameVisibilityChangedEventArgs> _dockableFrameVisibilityChangedHandler;
        /// <summary>
        /// Command instances are kept so UnregisterCommands can pass back exactly the objects that
        /// were registered.
        /// </summary>
        private ICommand _showAvailWindowCommand;
        private ICommand _toggleLockCommand;
        private ICommand _toggleProjectModeCommand;
        private ICommand _closeErrorCommand;
        private ICommand _aboutCommand;
        private ICommand _retryConnectionCommand;
        private ICommand _searchCommand;
        private ICommand _clearSearchCommand;
        /// <summary>
        /// Last known visibility of this plug-in's dockable pane. DockableFrameVisibilityChanged
        /// and ViewActivated set it, and DocumentOpened reads it to decide whether to reshow the
        /// pane.
        /// </summary>
        private bool _isPreviousOpen;
        /// <summary>
        /// Sent as IsFirstLaunch with every ShowCurrentProject event from OnToggleShowProjectMode.
        /// </summary>
        private readonly bool _isFirstLaunchProjectMode = true;
        /// <summary>
        /// True until the first connected network status arrives, so at most one persistent login
        /// is started from ConnectionStatusEventHandler.
        /// </summary>
        private bool _isFirstConnectionAttempt = true;
        /// <summary>
        /// Number of documents Revit reported when a document began opening. DocumentOpened treats
        /// zero as opening into a session with no documents.
        /// </summary>
        private int _currentDocCount;
        
        #endregion

        #region Public Properties
        public IPluginService PluginService { get; set; }

        public IAddinService AddinService { get; set; }

        public ContentModeListPresenter ContentModeListPresenter { get; set; }

        #endregion

        /// <summary>
        /// OnInitialize runs last because it reads ContentModeListPresenter.ViewModel. Calling it
        /// before the assignments would dereference a null presenter.
        /// </summary>
        public AvailPresenter(
            IErrorCodeMapService errorCodeMapService, 
            IPluginService pluginService,
            IAddinService addinService,
            ContentModeListPresenter contentModeListPresenter) : 
            base(errorCodeMapService)
        {
            PluginService = pluginService;
            AddinService = addinService;
            ContentModeListPresenter = contentModeListPresenter;
            OnInitialize();
        }

        #region Overridden Methods

        public override void OnLoad()
        {
            base.OnLoad();
        }

        public override void OnUnload()
        {
            base.OnUnload();
        }

        /// <summary>
        /// UI-only actions use CommandBase. Actions that need the Revit API use
        /// CommandingExternalEvent, whose handlers take a UIApplication. Each instance is stored in
        /// its field inside the Register call.
        /// </summary>
        public override void RegisterCommands()
        {
            AvailCommands.AboutCommand.Register(_aboutCommand = new CommandBase(OnAbout));
            AvailCommands.ClearSearchCommand.Register(_clearSearchCommand = new CommandBase(OnClearSearch));
            AvailCommands.CloseErrorCommand.Register(_closeErrorCommand = new CommandBase(OnCloseError, CanCloseError));
            AvailCommands.RetryConnectionCommand.Register(_retryConnectionCommand = new CommandBase(OnRetryConnection));
            AvailCommands.SearchCommand.Register(_searchCommand = new CommandBase(OnSearch));
            AvailCommands.ShowAvailWindowCommand.Register(_showAvailWindowCommand = new CommandingExternalEvent(OnShowAvailWindow, CanShowAvailWindow));
            Avail.RevitPlugin.UI.Commands.PriravioCommands.ToggleLockCommand.Register(_toggleLockCommand = new CommandingExternalEvent(OnToggleLock, CanToggleLock));
            Avail.RevitPlugin.UI.Commands.PriravioCommands.ToggleProjectModeCommand.Register(_toggleProjectModeCommand = new CommandingExternalEvent(OnToggleShowProjectMode, CanToggleShowProjectMode));
        }

        /// <summary>
        /// Passes the same stored instances that RegisterCommands created, in the same pairing of
        /// command to handler.
        /// </summary>
        public override void UnregisterCommands()
        {
            AvailCommands.AboutCommand.Unregister(_aboutCommand);
            AvailCommands.ClearSearchCommand.Unregister(_clearSearchCommand);
            AvailCommands.CloseErrorCommand.Unregister(_closeErrorCommand);
            AvailCommands.RetryConnectionCommand.Unregister(_retryConnectionCommand);
            AvailCommands.SearchCommand.Unregister(_searchCommand);
            AvailCommands.ShowAvailWindowCommand.Unregister(_showAvailWindowCommand);
            Avail.RevitPlugin.UI.Commands.PriravioCommands.ToggleLockCommand.Unregister(_toggleLockCommand);
            Avail.RevitPlugin.UI.Commands.PriravioCommands.ToggleProjectModeCommand.Unregister(_toggleProjectModeCommand);
        }

        /// <summary>
        /// The child list view model is attached and IsConnected cleared before any subscription,
        /// so handlers such as DocumentOpened can already reach AvailListItems. The ErrorEvent
        /// handler runs on the publishing thread, and the other aggregator handlers run on the UI
        /// thread.
        /// </summary>
        public override void OnInitialize()
        {
            LOG.Debug("Initializing AvailPresenter");
            base.OnInitialize();

            LOG.Debug("Initializing ViewModel");
            ViewModel.ContentModeListViewModel = ContentModeListPresenter.ViewModel;
            ViewModel.IsConnected = false;

            LOG.Debug("Setting up events");
            RegisterEvents();

            LOG.Debug("Starting timers");
            InitializeTimers();

            // Handle connection changed
            EventAggregator.GetEvent<AvailEvents.ConnectionChange>().TrySubscribe(ConnectionStateChangedHandler, ThreadOption.UIThread);

            // Handle Show Back View or Search View
            EventAggregator.GetEvent<AvailEvents.ShowBrowseBack>().TrySubscribe(ShowBrowseBackChangedHandler, ThreadOption.UIThread);

            // Handle show project mode
            EventAggregator.GetEvent<AvailEvents.SetSeeProjectMode>().TrySubscribe(SetSeeProjectModeHandler, ThreadOption.UIThread);

            // Handle error events
            EventAggregator.GetEvent<CoreEvents.ErrorEvent>().TrySubscribe(ErrorThrownEventHandler, ThreadOption.PublisherThread);

            // Receives both external status changes and the result that OnRetryConnection
            // publishes, so a manual retry updates the UI the same way.
            EventAggregator.GetEvent<CoreEvents.ConnectionStatusEvent>().TrySubscribe(ConnectionStatusEventHandler, ThreadOption.UIThread);

            // Fires when the application idles, and forwards to UIUpdatedHandler so the UI can
            // refresh.
            EventAggregator.GetEvent<CoreEvents.UIUpdated>().Subscribe(UIUpdatedHandler, ThreadOption.UIThread);

            // Set IsShowingProjectMode at initialize initially all objects will be in Content Mode.
            RevitApp.IsShowingProjectMode = ViewModel.IsShowingCurrentDocument;
        }

        private void View_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                ViewModel.ContentModeListViewModel.IsLocked = !View.IsVisible;
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }
            finally
            {
                View.IsVisibleChanged -= View_IsVisibleChanged;
            }
        }

        #endregion

        #region Command Methods

        /// <summary>
        /// Opens the about dialog
        /// </summary>
        private void OnAbout()
        {
            try
            {
                Autodesk.Revit.ApplicationServices.Application application = RevitApp.UIApplication.Application;

                FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                var productName = string.Format("AVAIL for Revit {0}", application.VersionNumber);
                var version = fileVersion.ProductVersion;
                string companyCopyright = fileVersion.LegalCopyright;

                Window window = new About(productName, version, companyCopyright);
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // Modal, so the call blocks until the dialog closes.
                window.ShowDialog();
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }
        }

        /// <summary>
        /// This event is hanlded when the application is being idled.  It allows us to update the UI.
        /// </summary>
        private async void UIUpdatedHandler()
        {
            try
            {
                // Awaiting the returned task lets a failure it carries reach the catch below
                // instead of escaping this async void method.
                await InvokeAsync(() => StirUI());
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }
        }

        /// <summary>
        /// This event occurs when the user clicks the search icon.  
        /// We will send the search text to AVAIL.
        /// </summary>
        private void OnSearch()
        {
            // Stays null when the launch throws. The second block then skips sending, so search
            // text is sent only after a process was obtained.
            Process availProcess = null;

            try
            {
                // Launch and send sit in separate try blocks, so a launch exception is logged and
                // the send is simply skipped.
                availProcess = AvailDesktop.LaunchAvailDesktop("", false);
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }

            try
            {
                if (availProcess != null)
                {
                    PluginService.SendSearch(ViewModel.SearchText);
                }
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }
        }

        private void OnClearSearch()
        {
            // Clearing the bound text empties the search box.
            ViewModel.SearchText = string.Empty;
        }

        /// <summary>
        /// Attempts to force a network connection.
        /// </summary>
        private void OnRetryConnection()
        {
            try
            {
                // The check result is not applied directly. It is published so
                // ConnectionStatusEventHandler updates the UI on the UI thread like any other
                // status change.
                bool isConnected = AVAIL.UI.Core.Helpers.Utils.CheckForInternetConnection();

                CoreEvents.ConnectionStatusEventArgs args = new CoreEvents.ConnectionStatusEventArgs {IsConnected = isConnected};
                EventAggregator.GetEvent<CoreEvents.ConnectionStatusEvent>().Publish(args);
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }
        }

        /// <summary>
        /// This event occurs when the network changes from connected to not connected and vice versa.
        /// </summary>
        /// <param name="args"></param>
        private void ConnectionStatusEventHandler(CoreEvents.ConnectionStatusEventArgs args)
        {
            try
            {
                // On connect the message is shown and then queued to hide, so it appears briefly.
                // On disconnect only the show animation runs, so the offline message stays
                // visible.
                ViewModel.IsNetworkConnected = args.IsConnected;

                if (ViewModel.IsNetworkConnected)
                {
                    ViewModel.PopupMessage = "Connection restored";
                    View.BeginMessageAnimation("sbShowTopMessage");
                    View.BeginMessageAnimation("sbHideTopMessage");

                    // Initiate a persistent login on the first connection.
                    if (!ViewModel.IsAuthenticated && _isFirstConnectionAttempt)
                    {
                        EventAggregator.GetEvent<CoreEvents.InitiatePersistentLoginEvent>().Publish();
                    }
                    
                    // Cleared on every connected status, even when already authenticated, so later
                    // reconnects never start another persistent login.
                    _isFirstConnectionAttempt = false;

                    return;
                }

                // Left on screen with no hide step until a connected status replaces the message.
                ViewModel.PopupMessage = "You're offline. Trying to reconnect...";

                View.BeginMessageAnimation("sbShowTopMessage");
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }
        }

        /// <summary>
        /// This event occurs when the AvailSdk raises an error event.
        /// </summary>
        /// <param name="args"></param>
        private void ErrorThrownEventHandler(CoreEvents.ErrorEventArgs args)
        {
            try
            {
                // The dialog is filled from the error code map together with the failing call
                // status and auth result, then shown modally.
                var dialog = new ErrorDialog();
                dialog.Initialize(ErrorCodeMapService, args.CallStatus, args.AuthResult);
                dialog.ShowDialog();
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }
        }

        /// <summary>
        /// Handler for the Availability installer check
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void OnAvailInstalledTimerElapsed(object source, ElapsedEventArgs e)
        {
            try
            {
                // Once the program is detected the timer stops, and polling ends. While it is not
                // found, the check repeats every interval.
                ViewModel.IsAvailInstalled = AVAIL.UI.Core.Helpers.Utils.IsProgramInstalled("AVAIL");
                
                if (ViewModel.IsAvailInstalled)
                {
                    _availInstalledTimer.Stop();
                }
            }
            catch (Exception exception)
            {
                LOG.Error("OnAvailInstalledTimerElapsed ERROR", exception);
            }
        }

        private void InitializeTimers()
        {
            _availInstalledTimer.Elapsed += OnAvailInstalledTimerElapsed;
            // The interval is in milliseconds, so 16000 means a check every 16 seconds. The first
            // check happens after one interval, not at start.
            _availInstalledTimer.Interval = 16000;

            //- Start timers
            _availInstalledTimer.Enabled = true;
            // Timers are started from OnInitialize, so polling begins as soon as the presenter is
            // constructed.
            _availInstalledTimer.Start();
        }

        private void RegisterEvents()
        {
            // The three Revit document events and application closing come from the controlled
            // application. View activation and pane visibility come from the UI-controlled
            // application.
            LOG.Debug("Subscribing to DocumentClosing Event");
            _docClosingHandler = application_DocumentClosing;
            RevitApp.UIControlledApplication.ControlledApplication.DocumentClosing += _docClosingHandler;

            LOG.Debug("Subscribing to DocumentClosed Event");
            _docClosedHandler = application_DocumentClosed;
            RevitApp.UIControlledApplication.ControlledApplication.DocumentClosed += _docClosedHandler;

            LOG.Debug("Subscribing to DocumentOpening Event");
            _docOpeningHandler = application_DocumentOpening;
            RevitApp.UIControlledApplication.ControlledApplication.DocumentOpening += _docOpeningHandler;

            LOG.Debug("Subscribing to DocumentOpened Event");
            _docOpenedHandler = application_DocumentOpened;
            RevitApp.UIControlledApplication.ControlledApplication.DocumentOpened += _docOpenedHandler;

            LOG.Debug("Subscribing to AppClosing Event");
            _appClosingHandler = Application_Closing;
            RevitApp.UIControlledApplication.ApplicationClosing += _appClosingHandler;
            
            LOG.Debug("Subscribing to ViewActivated Event");
            _viewActivatedHandler = ViewActivated;
            RevitApp.UIControlledApplication.ViewActivated += _viewActivatedHandler;

            // Keeps _isPreviousOpen current whenever any dockable frame is shown or hidden.
            _dockableFrameVisibilityChangedHandler = DockableFrameVisibilityChanged;
            RevitApp.UIControlledApplication.DockableFrameVisibilityChanged += _dockableFrameVisibilityChangedHandler;
        }

        private void DockableFrameVisibilityChanged(object sender, DockableFrameVisibilityChangedEventArgs args)
        {
            try
            {
                // Only this plug-in's own pane changes the stored state, and frames of other panes
                // are ignored.
                if (args.PaneId == new DockablePaneId(AvailDockPanel.DOCKABLE_PANE_GUID))
                {
                    _isPreviousOpen = args.DockableFrameShown;
                }
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }
        }

        private void ViewActivated(object sender, ViewActivatedEventArgs e)
        {
            try
            {
                // AVAIL panel
                if (RevitApp.IsDockablePanelRegistered)
                {
                    // A sender that is not a UIApplication is skipped. The pane's shown state is
                    // then stored and published so listeners see the pane's real state.
                    UIApplication application = sender as UIApplication;
                    if (application != null)
                    {
                        var isOpen = application.GetDockablePane(AvailDockPanel.DOCKABLE_PANE_ID).IsShown();
                        _isPreviousOpen = isOpen;
                        EventAggregator.GetEvent<AvailEvents.TogglePaneChange>().Publish(isOpen);
                    }
                }
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }
            finally
            {
                // Detaching in finally makes this a one-shot check on the first view activation,
                // even when the panel is not registered or an exception occurred.
                RevitApp.UIControlledApplication.ViewActivated -= _viewActivatedHandler;
            }
        }

        private void Application_Closing(object sender, ApplicationClosingEventArgs e)
        {
            try
            {
                // The settings file is written only when the flag actually changes, so closing the
                // application as an existing user saves nothing.
                if (Settings.Default.IsNewUser)
                {
                    Settings.Default.IsNewUser = false;
                    Settings.Default.Save();
                }
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }
        }

        private void application_DocumentOpening(object sender, DocumentOpeningEventArgs e)
        {
            try
            {
                // The count is taken before the opening document is added. For example, opening
                // the first file of a fresh session records 0 here.
                UIApplication application = new UIApplication(sender as Autodesk.Revit.ApplicationServices.Application);
                var docCount = application.Application.Documents.Size;
                _currentDocCount = docCount;

                // The user has opened a revit document.  We need to suspend AVAIL as other plugins may open models or applications
                EventAggregator.GetEvent<CoreEvents.PreLoginChangeEvent>().Publish();
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }
        }

        private void application_DocumentOpened(object sender, DocumentOpenedEventArgs e)
        {
            // Cancelled opens and missing documents return early, so no PostLoginChangeEvent is
            // published for them.
            if (e.IsCancelled() || e.Document == null) return;

            Autodesk.Revit.ApplicationServices.Application application = sender as Autodesk.Revit.ApplicationServices.Application;

            if (application != null)
            {
                UIApplication uiApplication = new UIApplication(application);
                try
                {
                    //Need to keep icon when document is open.
                    RevitApp.RemoveActiveDocument(e.Document.PathName);
                    // The opened file is matched to a list item by path. It is queued under the
                    // current time only when an item exists, is not already open in the Revit UI,
                    // and no bulk load is running.
                    var existing =
                        ViewModel.ContentModeListViewModel.AvailListItems.FirstOrDefault(x => x.Filepath == e.Document.PathName);

                    if (existing != null && !existing.IsOpenInRevitUI)
                    {
                        if (!RevitApp.IsBulkLoading)
                        {
                            RevitApp.ContentModeDocuments.Add(DateTime.Now, existing);
                        }                        
                    } 
                }
                catch (Exception exception)
                {
                    LOG.Error("application_DocumentOpened ERROR", exception);
                }

                // Reshows the pane only when opening into an empty session while the pane was last
                // shown. For example, _currentDocCount 0 and _isPreviousOpen true shows it and
                // publishes its actual shown state. Failures are swallowed, and the one-shot
                // ViewActivated handler is detached either way.
                if (_currentDocCount == 0 && _isPreviousOpen)
                {
                    try
                    {
                        // The pane is looked up by a fixed GUID here rather than through
                        // AvailDockPanel's constants.
                        var availBrowser = uiApplication.GetDockablePane(new DockablePaneId(new Guid("{8BEA2CB3-4656-4FC9-93A1-4C9E46162D03}")));
                        availBrowser.Show();
                        var isOpen = availBrowser.IsShown();
                        EventAggregator.GetEvent<AvailEvents.TogglePaneChange>().Publish(isOpen);
                    }
                    catch
                    { }
                    finally
                    {
                        RevitApp.UIControlledApplication.ViewActivated -= _viewActivatedHandler;
                    }
                }
            }

            // Runs for every opened document that passed the first guard, even when the sender was
            // not an Application, so the post-login event follows each successful open.
            try
            {
                // The plug-in can get events from a model being closed and reopened without seeing the open doc event.  Publish post login to ensure we get reconnected.
                EventAggregator.GetEvent<CoreEvents.PostLoginChangeEvent>().Publish();
            }
            catch
            { }
        }

        private void application_DocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            // They may be opening new docs so no longer need to persist today's avail in content mode
            //Need to keep icon when document is open.
            try
            {
                // The closing document's path is dropped from the active set before other
                // components are told to suspend through PreLoginChangeEvent.
                RevitApp.RemoveActiveDocument(e.Document.PathName);

                EventAggregator.GetEvent<CoreEvents.PreLoginChangeEvent>().Publish();
            }
            catch (Exception exception)
            {
                LOG.Error("application_DocumentClosing ERROR", exception);
            }            
        }

        private void application_DocumentClosed(object sender, DocumentClosedEventArgs e)
        {
            try
            {
                // Revit only closes doc and leaves the session open when a single doc session is closed.
                EventAggregator.GetEvent<CoreEvents.PostLoginChangeEvent>().Publish();

                //- Close the container window when the project doc is closed.
                if (RevitApp.UIApplication.ActiveUIDocument == null)
                {
                    EventAggregator.GetEvent<AvailEvents.CloseContentWindowEvent>().Publish();
                }                
            }
            catch (Exception exception)
            {
                LOG.Error("Application_DocumentClosed ERROR", exception);
            }
        }

        public void OnShowAvailWindow(UIApplication application)
        {
            try
            {
                // If AVAIL is open, bring it into focus
                Process[] availExeProcess = Process.GetProcessesByName("Avail");

                // Only the first process named Avail is checked. If it is running, its main window
                // is restored and focused; otherwise the program is launched.
                if (availExeProcess.Length > 0 && !availExeProcess[0].HasExited)
                {
                    LOG.Debug("Bringing AVAIL Window into focus");

                    try
                    {
                        // The inner catches log focus failures with distinct messages, so the
                        // outer catch sees only errors from the process lookup.
                        User32.ShowWindowAsync(availExeProcess[0].MainWindowHandle, 9);
                        User32.SetForegroundWindow(availExeProcess[0].MainWindowHandle);
                    }
                    catch (InvalidOperationException exception)
                    {
                        LOG.Error("Invalid Operation ERROR", exception);
                    }
                    catch (NotSupportedException exception)
                    {
                        LOG.Error("Not Supported ERROR", exception);
                    }
                    catch (Exception exception)
                    {
                        LOG.Error("AVAIL Display ERROR", exception);
                    }
                }
                else
                {
                    LOG.Debug("Attempting to launch Avail.exe process");

                    try
                    {
                        // Nothing is launched when the registry key is missing. When the key
                        // exists but the lookup returns empty, the default install directory is
                        // used as the working directory.
                        var p = new Process();
                        var startInfo = new ProcessStartInfo();
                        const string availFilename = "Avail.exe";
                        const string defaultAvailInstallDirectory = @"C:\Program Files\AVAIL";

                        var registrySubKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ZalviRa\Beacon");

                        if (registrySubKey != null)
                        {
                            var foundAvailDirectory = AVAIL.UI.Core.Helpers.Utils.FindProgramByDisplayName(registrySubKey, "AVAIL");

                            startInfo.FileName = availFilename;
                            startInfo.WorkingDirectory = string.IsNullOrEmpty(foundAvailDirectory)
                                ? defaultAvailInstallDirectory : foundAvailDirectory;

                            p.StartInfo = startInfo;
                            p.Start();
                        }
                    }
                    catch (Exception exception)
                    {
                        LOG.Error("AVAIL Launch ERROR ",exception);
                    }
                }
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }
        }

        private bool CanShowAvailWindow()
        {
            return true;
        }

        /// <summary>
        /// Flips the lock and publishes the new value, so listeners always receive the state that
        /// was just set.
        /// </summary>
        public void OnToggleLock(UIApplication application)
        {
            try
            {
                ViewModel.IsLocked = !ViewModel.IsLocked;
                EventAggregator.GetEvent<AvailEvents.LockedConnectionChange>().Publish(ViewModel.IsLocked);
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }
        }

        private bool CanToggleLock()
        {
            return true;
        }

        public void OnToggleShowProjectMode(UIApplication application)
        {
            try
            {
                // The mode is mirrored into RevitApp before publishing, so subscribers to
                // ShowCurrentProject read the new value. The lock then follows the mode: entering
                // project mode locks, leaving it unlocks, and both publish LockedConnectionChange.
                ViewModel.IsShowingCurrentDocument = !ViewModel.IsShowingCurrentDocument;
                RevitApp.IsShowingProjectMode = ViewModel.IsShowingCurrentDocument;
                EventAggregator.GetEvent<AvailEvents.ShowCurrentProject>().Publish(new AvailEvents.ShowCurrentProjectEventArgs { UIApplication = application, IsFirstLaunch = _isFirstLaunchProjectMode });

                // Lock going into the project mode.
                if (ViewModel.IsShowingCurrentDocument)
                {
                    ViewModel.IsLocked = true;
                    EventAggregator.GetEvent<AvailEvents.LockedConnectionChange>().Publish(ViewModel.IsLocked);
                }
                else
                {
                    ViewModel.IsLocked = false;
                    EventAggregator.GetEvent<AvailEvents.LockedConnectionChange>().Publish(ViewModel.IsLocked);
                }

                // Runs after the toggle, so the analytics event names the mode just entered.
                SendToggleModeAnalytics();
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }
        }

        private bool CanToggleShowProjectMode()
        {
            return true;
        }
        
        private void OnCloseError()
        {
            ViewModel.HasError = false;
        }

        private bool CanCloseError()
        {
            return true;
        }
        
        private void ConnectionStateChangedHandler(bool isConnected)
        {
            try
            {
                // The log line is written only on an actual change, but the value is assigned
                // every time.
                if (ViewModel.IsConnected != isConnected)
                {
                    LOG.Debug($"Connection Changed. isConnected = {isConnected}");
                }

                ViewModel.IsConnected = isConnected;
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }
        }

        private void ShowBrowseBackChangedHandler(bool showBrowseBack)
        {
            try
            {
                ViewModel.IsViewingDetail = showBrowseBack;
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }
        }

        private void SetSeeProjectModeHandler(bool seeProjectMode)
        {
            try
            {
                // The permission is stored both on the shared credentials and on the view model,
                // so Revit-side code and bindings agree.
                RevitApp.Credentials.CanSeeProjectMode = seeProjectMode;
                ViewModel.SeeProjectMode = seeProjectMode;
              
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }
        }

        private void SendToggleModeAnalytics()
        {
            // Showing the current document is reported as "Navigation Mode", otherwise as "Content
            // Mode". The event carries a count of 1 and no content.
            var mode = ViewModel.IsShowingCurrentDocument ? "Navigation Mode" : "Content Mode";
            var activity = new PluginEventActivity("Toggle Mode", "AVAIL for Revit", mode, 1, false) { SourceMode = "Application" };

            var eventArgs = new SendAnalyticsEventArgs{Content = null, Activity = activity};
            EventAggregator.GetEvent<AvailEvents.SendAnalytics>().Publish(eventArgs);
        }

        #endregion
    }
}
