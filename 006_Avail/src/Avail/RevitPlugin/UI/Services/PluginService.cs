/*
 * Connects the Revit plug-in to a desktop application over a named pipe and turns incoming JSON
 * messages into work done on Revit's main thread. Construction hooks Revit start-up, and on
 * ApplicationInitialized it creates the external events, wires the pipe client and starts a
 * 2-second handshake timer and a 10-second timeout timer. Each received message updates the
 * connection state through ResetTimeout and is dispatched by its "type" field. Handshakes refresh
 * credentials and analytics. UI-bound messages go onto a shared stack and are drained by UpdateUI
 * inside one external event at a time. Outgoing searches, tags, notifications and analytics go
 * back through the same client.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.NamedPipe;
using AvailAnalytics.Activities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using AVAIL.Infrastructure.Events;
using Avail.RevitPlugin.RevitExternalEventHandlers;
using Avail.RevitPlugin.UI.Events.AvailEvents;
using Avail.RevitPlugin.UI.Events.AnalyticsEvents;
using Avail.RevitPlugin.UI.Helpers;
using Common.Logging;
using Hydrogen.Net.Core.Events;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Core.Models.Analytics;
using Hydrogen.Net.Services;
using Newtonsoft.Json;
using AVAIL.Infrastructure.Analytics.Enums;

namespace Avail.RevitPlugin.UI.Services
{
    public class PluginService : AServiceBase, Interfaces.IPluginService
    {
        /// <summary>
        /// Shared logger for every instance, under the plug-in's UI logger name.
        /// </summary>
        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin.UI");
        /// <summary>
        /// Four of these five external events run UpdateUI and differ only in which message type
        /// raises them. The fifth runs ConnectionIdle so that connection-change notices are
        /// published from Revit's API context.
        /// </summary>
        private ExternalEvent _externalEvent;
        private ExternalEvent _dragExternalEvent;
        private ExternalEvent _downloadExternalEvent;
        private ExternalEvent _doubleClickExternalEvent;
        private ExternalEvent _connectionChangeExternalEvent;
        /// <summary>
        /// Fires every 2 seconds to send a handshake, and restarts the client first when an error
        /// has been flagged.
        /// </summary>
        private System.Timers.Timer _handshakeTimer = new System.Timers.Timer();
        /// <summary>
        /// While enabled, this 10-second timer holds RevitApp.IsConnected at its last value. Its
        /// elapsed handler stops it, so it runs once per start.
        /// </summary>
        private System.Timers.Timer _timeoutTimer = new System.Timers.Timer();
        /// <summary>
        /// Last-in-first-out queue of messages waiting for UpdateUI. It is filled from pipe
        /// callbacks and drained on Revit's thread, hence the concurrent type.
        /// </summary>
        private readonly ConcurrentStack<Dictionary<string, string>> _pendingMessages = new ConcurrentStack<Dictionary<string, string>>();
        /// <summary>
        /// A 0/1 gate used through Interlocked: 1 means an external event has been raised and
        /// UpdateUI has not yet finished, so further messages only queue.
        /// </summary>
        private int _hasRaisedExternalEvent;
        /// <summary>
        /// Set through the LockedConnectionChange event. While true, "message" messages are
        /// dropped, while drag, download and double-click messages still pass.
        /// </summary>
        private bool _isLocked;
        /// <summary>
        /// Set by Client_Error and read by the handshake timer, which then rebuilds the client.
        /// RestartClient clears it.
        /// </summary>
        private bool _hasError;
        /// <summary>
        /// Tells ConnectionIdle that ResetTimeout asked for a connection-change notice. It is set
        /// before the event is raised, so the handler sees it.
        /// </summary>
        private bool _sendConnectionChange;
        /// <summary>
        /// True once start-up analytics have been sent for the current user. It is cleared when
        /// analytics are shut down on disconnect or on a user change.
        /// </summary>
        private bool _hasMadeInitialConnection;
        /// <summary>
        /// Connection state last published by ConnectionIdle, compared against RevitApp.IsConnected
        /// to detect a transition to connected.
        /// </summary>
        private bool _isConnected;
        /// <summary>
        /// Static, so one lock serialises RestartClient across all instances.
        /// </summary>
        private static readonly object _lock = new object();

        public IAnalyticsService AnalyticsService { get; set; }
        /// <summary>
        /// The pipe name ends in the Windows session id, so Revit instances in different sessions
        /// talk to different pipes. RestartClient replaces this instance.
        /// </summary>
        private NamedPipeClient<string> _client = new NamedPipeClient<string>("AvailPluginV2" + Process.GetCurrentProcess().SessionId);
        /// <summary>
        /// Holds at most one unsent search. A later SendSearch made while disconnected overwrites
        /// it.
        /// </summary>
        private string _pendingClientMessage = string.Empty;

        public PluginService(IAnalyticsService analyticsService)
        {
            AnalyticsService = analyticsService;
            Init();
        }
        
        
        /// <summary>
        /// Only subscribes to Revit events here. The pipe client and timers are not started until
        /// ApplicationInitialized fires.
        /// </summary>
        public void Init()
        {
            try
            {
                RevitApp.UIControlledApplication.ControlledApplication.ApplicationInitialized += ControlledApplication_ApplicationInitialized;
                RevitApp.UIControlledApplication.Idling += OnIdling;
            }
            catch (Exception e)
            {
                LOG.Error("Failed to initialize service - ERROR ", e);
            }
        }

        /// <summary>
        /// Unsubscribes itself first, so the set-up below runs once per session.
        /// </summary>
        private void ControlledApplication_ApplicationInitialized(object sender, ApplicationInitializedEventArgs e)
        {
            RevitApp.UIControlledApplication.ControlledApplication.ApplicationInitialized -= ControlledApplication_ApplicationInitialized;
            try
            {
                // The external events are created here because this handler runs while Revit
                // allows API calls.
                ExternalEventHandler externalEventHandler = new ExternalEventHandler(UpdateUI);
                _externalEvent = ExternalEvent.Create(externalEventHandler);

                ExternalEventHandler dragExternalEventHandler = new ExternalEventHandler(UpdateUI);
                _dragExternalEvent = ExternalEvent.Create(dragExternalEventHandler);

                ExternalEventHandler downloadExternalEventHandler = new ExternalEventHandler(UpdateUI);
                _downloadExternalEvent = ExternalEvent.Create(downloadExternalEventHandler);

                ExternalEventHandler doubleClickExternalEventHandler = new ExternalEventHandler(UpdateUI);
                _doubleClickExternalEvent = ExternalEvent.Create(doubleClickExternalEventHandler);

                ExternalEventHandler connectionChangeExternalEventHandler = new ExternalEventHandler(ConnectionIdle);
                _connectionChangeExternalEvent = ExternalEvent.Create(connectionChangeExternalEventHandler);
                // Lock changes are delivered on the UI thread. Analytics and restart requests are
                // delivered with the aggregator's default option.
                EventAggregator.GetEvent<LockedConnectionChange>().TrySubscribe(LockedConnectionChangeHandler, ThreadOption.UIThread);
                EventAggregator.GetEvent<SendAnalytics>().TrySubscribe(SendAnalyticsHandler);
                EventAggregator.GetEvent<RestartAvailConnection>().TrySubscribe(RestartAvailConnectionHandler);

                LOG.Info($"Initializing client - SessionId: {Process.GetCurrentProcess().SessionId}");
                _client.ServerMessage += OnServerMessage;
                _client.Disconnected += OnDisconnected;
                _client.Error += Client_Error;
                _client.AutoReconnect = true;
                // Reconnection attempts are spaced 2000 ms apart by the pipe library itself,
                // independently of the handshake timer.
                _client.AutoReconnectDelay = 2000;
            }
            catch
            {
            }
            LOG.Info("Completed AVAIL for Revit Registration");
            InitClient();
        }

        /// <summary>
        /// Captures the first UIApplication Revit passes with an Idling event, then unsubscribes.
        /// Later idling events cost nothing.
        /// </summary>
        private void OnIdling(object sender, IdlingEventArgs e)
        {
            if (sender is UIApplication uiApplication)
            {
                RevitApp.UIApplication = uiApplication;
                RevitApp.UIControlledApplication.Idling -= OnIdling;
            }
        }
        
        /// <summary>
        /// Runs on Revit's thread through _connectionChangeExternalEvent. It publishes true only
        /// when the state is now connected and differs from the last published state. Example:
        /// _isConnected false and IsConnected true publishes true and stores true. IsConnected
        /// false publishes false.
        /// </summary>
        private void ConnectionIdle(UIApplication uiApplication)
        {
            try
            {
                RevitApp.UIApplication = uiApplication;
                if(_sendConnectionChange)
                {
                    _sendConnectionChange = false;
                    EventAggregator.GetEvent<Events.AvailEvents.ConnectionChange>().Publish(RevitApp.IsConnected && !(_isConnected == RevitApp.IsConnected));
                    _isConnected = RevitApp.IsConnected;
                }
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }
        }

        /// <summary>
        /// Flags the error for the next handshake tick, which rebuilds the client, and reports the
        /// pipe as disconnected so the timeout logic starts.
        /// </summary>
        private void Client_Error(Exception exception)
        {
            _hasError = true;
            LOG.Error(exception);
            ResetTimeout(false);
        }
        
        /// <summary>
        /// The first-launch flag is raised before the client starts, so the first document opened
        /// after start-up is treated as the first launch.
        /// </summary>
        private void InitClient()
        {
            RevitApp.IsFirstLaunchRevitDocument = true;
            StartClient();
            StartTimers();
        }
        
        private void StartTimers()
        {
            LOG.Debug("Starting handshake timer");
            _handshakeTimer.Elapsed += OnHandshakeTimerElapsed;
            _handshakeTimer.Interval = 2000;
            _handshakeTimer.Enabled = true;

            LOG.Debug("Starting timeout timer");
            _timeoutTimer.Elapsed += OnTimeoutTimerElapsed;
            _timeoutTimer.Interval = 10000;
            _timeoutTimer.Enabled = true;
        }

        /// <summary>
        /// The "Stop" analytic is sent before the pipe closes. A failure in either step is only
        /// logged.
        /// </summary>
        public void StopClient()
        {
            LOG.Debug("Stopping Named Pipe client");
            try
            {
                var startAnalytics = new PluginEventActivity("Stop", "AVAIL for Revit", "Stop", 1) { SourceMode = "Application" };
                SendAnalytics(null, startAnalytics);
                _client.Stop();
            }
            catch (Exception e)
            {
                LOG.Error("Failed to send Client Stop analytic events - ERROR ", e);
            }
        }

        public void StartClient()
        {
            LOG.Debug("Starting Named Pipe client");
            // Passes false to the client's Start call.
            _client.Start(false);
        }
        
        /// <summary>
        /// Initialises the analytics service, then sends a "Start" event followed by a "Version"
        /// event carrying GetVersion's result. Any failure, including one in GetVersion, is logged
        /// and leaves _hasMadeInitialConnection to the caller.
        /// </summary>
        private void StartClientAnalytics()
        {
            try
            {
                AnalyticsService.Initialize();
                string version = GetVersion();
                var startAnalytics = new PluginEventActivity("Start", "AVAIL for Revit", "Start", 1) { SourceMode = "Application" };
                SendAnalytics(null, startAnalytics);
                var versionAnalytics = new PluginEventActivity("Version", "AVAIL for Revit", version, 1) { SourceMode = "Application" };
                SendAnalytics(null, versionAnalytics);
            }
            catch (Exception e)
            {
                LOG.Error("Failed to send Client Start Analytic Event - ERROR ", e);
            }
        }
        
        /// <summary>
        /// Serialisation runs outside the try block, so only failures of the pipe push are logged
        /// and swallowed. The message is pushed whatever the connection state.
        /// </summary>
        public void PushMessage(Dictionary<string, string> messageToSend)
        {
            string serializedMessage = JsonConvert.SerializeObject(messageToSend);
            try
            {
                _client.PushMessage(serializedMessage);
            }
            catch (Exception e)
            {
                LOG.Error("Failed to push message - ERROR ", e);
            }
        }

        /// <summary>
        /// The activity is cast to PluginEventActivity for logging and tracking. When no content is
        /// given, a placeholder is built whose Avaid is the activity's SourceMode.
        /// </summary>
        public void SendAnalytics(PluginContentDTO content, IPluginEventActivity activity)
        {
            var act = activity as PluginEventActivity;
            LOG.Debug($"C:'{act.Category}'||A:'{act.Action}'||L:'{act.Label}'||V:'{act.Value}'");
            if (content == null)
            {
                content = new PluginContentDTO(null) { Avaid = activity.SourceMode };
            }

            Track(content, activity as PluginEventActivity);
        }

        private void Track(PluginContentDTO contentDTO, PluginEventActivity pluginEventActivity)
        {
            // Content-specific dimensions are set only outside "Navigation Mode" and
            // "Application". Application-level events such as Start and Stop, which pass null
            // content, therefore skip them.
            if (pluginEventActivity.SourceMode != "Navigation Mode" && pluginEventActivity.SourceMode != "Application")
            {
                pluginEventActivity.SetCustomDimension(Dimension.FamilyType, contentDTO.ChannelId.ToString());
                pluginEventActivity.SetCustomDimension(Dimension.FamilyCategory, contentDTO.ChannelName);
                pluginEventActivity.SetCustomDimension(Dimension.FamilyName, contentDTO.ContentId.ToString());
                pluginEventActivity.SetCustomDimension(Dimension.FamilyCreator, contentDTO.Title);
            }
            if (contentDTO.Metadata != null)
            {
                // Looks for the metadata entry of one fixed owner id, then for its "ParentId" key.
                // Either one missing leaves the model-reference dimension unset.
                var ownerMetadata = contentDTO.Metadata.FirstOrDefault(x => x.Owner == "365311e3-32da-4d4a-9ff0-16a53cc7ddb3");
                var parentIdMetadata = ownerMetadata?.Collection.FirstOrDefault(x => x?.Key == "ParentId");
                if (parentIdMetadata != null)
                {
                    pluginEventActivity.SetCustomDimension(Dimension.FamilyModelReference, parentIdMetadata.Value);
                }
            }
            
            AnalyticsService.PluginTrack(pluginEventActivity, pluginEventActivity.IsUserActivity);
        }
        
        /// <summary>
        /// Does nothing while disconnected, so tags sent then are not queued. When connected, the
        /// caller's content object is changed: its Avaid becomes its ContentId.
        /// </summary>
        public void SendNewTags(PluginContentDTO content, Dictionary<string, List<string>> newParameters)
        {
            if(RevitApp.IsConnected)
            {
                content.Avaid = content.ContentId.ToString();
                // The payload is a flat string map, so Content and Parameters are JSON strings
                // nested inside the outer JSON.
                string message = JsonConvert.SerializeObject(new Dictionary<string, string>()
                {
                    {"type", "addtags"},
                    {"Content", JsonConvert.SerializeObject(content)},
                    {"Parameters", JsonConvert.SerializeObject(newParameters)}
                });

                try
                {
                    _client.PushMessage(message);
                }
                catch (Exception e)
                {
                    LOG.Error(e);
                }
            }
        }

        private void LockedConnectionChangeHandler(bool isLocked)
        {
            _isLocked = isLocked;
        }
        
        public void SendAnalyticsHandler(SendAnalyticsEventArgs args)
        {
            SendAnalytics(args.Content, args.Activity);
        }
        
        /// <summary>
        /// Runs on a thread-pool thread. A flagged error rebuilds the client before the handshake
        /// is pushed, so the push goes to the new client.
        /// </summary>
        private void OnHandshakeTimerElapsed(object source, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Only catching race conditions when AVAIL has an exception but not shutdown
                string message = JsonConvert.SerializeObject(new Dictionary<string, string>() {{"type", "handshake"}});
                if(_hasError)
                {
                    RestartClient();
                }
                _client.PushMessage(message);
            }
            catch (Exception exception)
            {
                LOG.Error("Failure occurred in handskake timer - ERROR ", exception);
            }
        }
        
        private void RestartAvailConnectionHandler(bool isAvailLaunched)
        {
            // Logged at error level, and the client is rebuilt whatever the flag's value.
            LOG.Error($"AVAIL Desktop Launched is {isAvailLaunched}");
            RestartClient();
        }

        /// <summary>
        /// Tears down and rebuilds the pipe client and both timers under _lock. Connection state is
        /// forced to disconnected and anonymous first, and listeners get ConnectionChange(false).
        /// </summary>
        private void RestartClient()
        {
            try
            {
                lock (_lock)
                {
                    RevitApp.IsConnected = false;
                    RevitApp.Credentials.IsAnonymous = true;
                    EventAggregator.GetEvent<Events.AvailEvents.ConnectionChange>().Publish(false);
                    _handshakeTimer.Enabled = false;
                    _handshakeTimer.Stop();
                    _handshakeTimer.Dispose();
                    _timeoutTimer.Enabled = false;
                    _timeoutTimer.Stop();
                    _timeoutTimer.Dispose();

                    // Handlers are detached before Stop, so late callbacks from the old client
                    // cannot reach this service.
                    _client.ServerMessage -= OnServerMessage;
                    _client.Disconnected -= OnDisconnected;
                    _client.Error -= Client_Error;
                    try
                    {
                        _client.Stop();
                    }
                    catch (Exception stopException)
                    {
                        LOG.Error(stopException);
                    }
                    // The new client uses the same session-based pipe name and the same reconnect
                    // settings as in ApplicationInitialized.
                    _client = new NamedPipeClient<string>("AvailPluginV2" + Process.GetCurrentProcess().SessionId);
                    LOG.Info($"Reinitializing client - SessionId: {Process.GetCurrentProcess().SessionId}");
                    _client.ServerMessage += OnServerMessage;
                    _client.Disconnected += OnDisconnected;
                    _client.Error += Client_Error;
                    _client.AutoReconnect = true;
                    _client.AutoReconnectDelay = 2000;

                    LOG.Debug("Restarting client");
                    StartClient();

                    LOG.Debug("Restarting handshake timer");
                    _handshakeTimer = new System.Timers.Timer();
                    _handshakeTimer.Elapsed += OnHandshakeTimerElapsed;
                    _handshakeTimer.Interval = 2000;
                    _handshakeTimer.Enabled = true;

                    LOG.Debug("Restarting timeout timer");
                    _timeoutTimer = new System.Timers.Timer();
                    _timeoutTimer.Elapsed += OnTimeoutTimerElapsed;
                    _timeoutTimer.Interval = 10000;
                    _timeoutTimer.Enabled = true;
                    // The error flag is cleared only after everything is rebuilt, so an exception
                    // part-way leaves it set and the next handshake tick tries again.
                    _hasError = false;
                }
            }
            catch (Exception e)
            {
                LOG.Error("Failed to restart client. ERROR - ", e);
            }
        }

        /// <summary>
        /// Stops the timer after one interval, which re-opens ResetTimeout's updates of
        /// RevitApp.IsConnected.
        /// </summary>
        private void OnTimeoutTimerElapsed(object source, System.Timers.ElapsedEventArgs e)
        {
            _timeoutTimer.Stop();
        }
        
        /// <summary>
        /// Each server message first refreshes the connection state from the live connection, then
        /// is dispatched.
        /// </summary>
        private void OnServerMessage(NamedPipeConnection<string, string> connection, string message)
        {
            ResetTimeout(connection.IsConnected);
            MessageReceived(message);
        }

        /// <summary>
        /// Besides the state update, shuts down analytics if they were started and resets the
        /// credentials to their signed-out state. Listeners get the reset credentials through the
        /// authentication event.
        /// </summary>
        private void OnDisconnected(NamedPipeConnection<string, string> connection)
        {
            LOG.Info("NamedPipe Client Disconnected");
            ResetTimeout(connection.IsConnected);
            try
            {
                if (_hasMadeInitialConnection && AnalyticsService.IsAvailInitialized)
                {
                    AnalyticsService.OnShutdown(new ApplicationExitingEventArgs());
                    _hasMadeInitialConnection = false;
                }

                RevitApp.Credentials.Reset();
                ApplicationContext.LocalCredentials = RevitApp.Credentials;
                RevitApp.AuthenticationStatusChangeEvent.Raise();
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }
        
        /// <summary>
        /// The type is lower-cased only for this switch. The stored message keeps its original
        /// casing, which UpdateUiWorker later matches exactly. A missing "type" key or bad JSON is
        /// logged here.
        /// </summary>
        private void MessageReceived(string serializedMessage)
        {
            try
            {
                Dictionary<string, string> message = JsonConvert.DeserializeObject<Dictionary<string, string>>(serializedMessage);
                var type = message["type"].ToLower();
                switch (type)
                {
                    case "handshake":
                        ProcessHandshake(message);
                        break;
                    case "message":
                        ProcessMessage(message);
                        break;
                    case "drag":
                        ProcessDragMessage(message);
                        break;
                    case "download":
                        ProcessDownloadMessage(message);
                        break;
                    case "doubleclick":
                        ProcessDoubleClickMessage(message);
                        break;
                    default:
                        LOG.Warn("Unhandled Protocol Type " + type);
                        break;
                }
            }            
            catch (Exception e)
            {
                LOG.Error("Unable to deserialize the message - ERROR ", e);
            }
        }

        /// <summary>
        /// Updates credentials from a handshake. "LocalCredentials" is tried first, and if it is
        /// missing or does not parse, a credential is rebuilt from the "Claims" list.
        /// </summary>
        private void ProcessHandshake(Dictionary<string, string> message)
        {
            bool isRestoredClaim = false;

            try
            {
                RevitApp.Credentials = JsonConvert.DeserializeObject<LocalCredentials>(message["LocalCredentials"]);
            }
            catch (Exception)
            {
                isRestoredClaim = true;
            }

            try
            {
                if (isRestoredClaim)
                {
                    var identityClaims = JsonConvert.DeserializeObject<List<System.Security.Claims.Claim>>(message["Claims"]);
                    
                    RevitApp.Credentials = new LocalCredentials(new System.Security.Claims.ClaimsIdentity(identityClaims));
                }

                // A different user id from the one already stored means another user signed in, so
                // the analytics session is shut down and restarted below.
                if (_hasMadeInitialConnection && AnalyticsService.IsAvailInitialized && RevitApp.Credentials.AvailUserId != ApplicationContext.LocalCredentials.AvailUserId)
                {
                    AnalyticsService.OnShutdown(new ApplicationExitingEventArgs());
                    _hasMadeInitialConnection = false;
                }

                // The authentication event is raised only when the authenticated flag actually
                // flips between the stored and new credentials.
                if (RevitApp.Credentials.IsAuthenticated != ApplicationContext.LocalCredentials.IsAuthenticated)
                {
                    RevitApp.AuthenticationStatusChangeEvent.Raise();
                }

                ApplicationContext.LocalCredentials = RevitApp.Credentials;

                // Start-up analytics are sent once per user session, and only when connected and
                // not anonymous.
                if (!_hasMadeInitialConnection && !AnalyticsService.IsAvailInitialized && RevitApp.IsConnected && !ApplicationContext.LocalCredentials.IsAnonymous)
                {
                    StartClientAnalytics();
                    _hasMadeInitialConnection = true;
                }
            }
            catch (Exception e)
            {
                LOG.Error("Error processing received claims. ERROR - ", e);
            }

            try
            {
                // Always publishes true.
                bool hasScriptsFeatureFlagEnabled = true;
                EventAggregator.GetEvent<SetSeeProjectMode>().Publish(hasScriptsFeatureFlagEnabled);
            }
            catch (Exception)
            {
            }
            
            try
            {
                // A missing "ThumbnailLocation" key throws and is silently ignored. A non-empty
                // path gets a trailing backslash: "C:\thumbs" becomes "C:\thumbs\" before it is
                // compared and stored.
                string thumbnailLocation = message["ThumbnailLocation"];
                if (!string.IsNullOrEmpty(thumbnailLocation) && !thumbnailLocation.EndsWith("\\"))
                {
                    thumbnailLocation += "\\";
                }

                if (!string.IsNullOrEmpty(thumbnailLocation) && RevitApp.Credentials.ThumbnailLocation != thumbnailLocation)
                {
                    RevitApp.Credentials.ThumbnailLocation = thumbnailLocation;
                }
            }
            catch (Exception)
            {
            }

            // After handshake, send pending client message if exists
            try
            {
                // The stored search is sent only once the connection is up and analytics have
                // started, which also requires a non-anonymous user.
                if (RevitApp.IsConnected && !string.IsNullOrEmpty(_pendingClientMessage) && _hasMadeInitialConnection && AnalyticsService.IsAvailInitialized)
                {
                    _client.PushMessage(_pendingClientMessage);
                    _pendingClientMessage = string.Empty;
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }
        
        /// <summary>
        /// While disconnected, the search is kept as the single pending message and sent after a
        /// later handshake. Only the most recent search survives.
        /// </summary>
        public void SendSearch(string query)
        {
            // The app id comes from GetAppId, so every search carries the same value.
            var searchEventArgs = new SearchEventArgs(query, GetAppId());
            string serializedSearchEventArgs = JsonConvert.SerializeObject(searchEventArgs);
            string pendingMessage = JsonConvert.SerializeObject(new Dictionary<string, string> { { "type", "search" }, { "query", serializedSearchEventArgs } });
            try
            {
                // Store client pending message if connection isn't established
                if (!RevitApp.IsConnected)
                {
                    _pendingClientMessage = pendingMessage;
                }
                else
                {
                    _client.PushMessage(pendingMessage);
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// Like SendNewTags, notifications are dropped while disconnected.
        /// </summary>
        public void SendNotification(List<string> textCollection)
        {
            if(RevitApp.IsConnected)
            {
                string serializedSearchEventArgs = JsonConvert.SerializeObject(textCollection);
                string message = JsonConvert.SerializeObject(new Dictionary<string, string>() {{"type", "notification"}, {"Content", serializedSearchEventArgs}});
                try
                {
                    _client.PushMessage(message);
                }
                catch (Exception e)
                {
                    LOG.Error(e);
                }
            }
        }

        /// <summary>
        /// Updates RevitApp.IsConnected from the pipe's state, but only when a document is active
        /// and the timeout timer is idle. A disconnect starts the 10-second timer, which freezes
        /// the flag until it elapses. Example: a drop followed by a reconnect 3 seconds later
        /// leaves IsConnected at its pre-drop value until the timer stops.
        /// </summary>
        private void ResetTimeout(bool isConnected)
        {
            if (RevitApp.UIApplication == null || RevitApp.UIApplication.ActiveUIDocument == null)
            {
                return;
            }

            // A state change raises ConnectionIdle so that ConnectionChange is published on
            // Revit's thread. The flag is written below before that handler can run.
            if(!_timeoutTimer.Enabled)
            {
                if(RevitApp.IsConnected != isConnected)
                {
                    try
                    {
                        _sendConnectionChange = true;
                        _connectionChangeExternalEvent.Raise();
                    }
                    catch (Exception e)
                    {
                        LOG.Error(e);
                    }
                }
                RevitApp.IsConnected = isConnected;
            }

            if(!isConnected)
            {
                try
                {
                    _timeoutTimer.Start();
                }
                catch (Exception e)
                {
                    LOG.Error(e);
                }
            }
        }

        /// <summary>
        /// Queues the message and raises the external event only if none is outstanding. Later
        /// messages just join the stack and are handled by the same UpdateUI run.
        /// </summary>
        private void ProcessMessage(Dictionary<string, string> message)
        { 
            if(!_isLocked)
            {
                LOG.Debug("Processing message");
                _pendingMessages.Push(message);
                if (Interlocked.Exchange(ref _hasRaisedExternalEvent, 1) == 0)
                {
                    _externalEvent.Raise();
                }
            }
            else
            {
                LOG.Debug("Connection Locked!");
            }
        }

        private void ProcessDragMessage(Dictionary<string, string> message)
        {
            // Drags that are not over this Revit window are ignored, so only the instance under
            // the cursor handles them.
            if (!RevitMessage.IsOverCurrentRevit()) return;
            _pendingMessages.Push(message);
            if (Interlocked.Exchange(ref _hasRaisedExternalEvent, 1) == 0)
            {
                _dragExternalEvent.Raise();
            }
        }

        private void ProcessDownloadMessage(Dictionary<string, string> message)
        {
            _pendingMessages.Push(message);
            if (Interlocked.Exchange(ref _hasRaisedExternalEvent, 1) == 0)
            {
                _downloadExternalEvent.Raise();
            }
        }

        private void ProcessDoubleClickMessage(Dictionary<string, string> message)
        {
            _pendingMessages.Push(message);
            if (Interlocked.Exchange(ref _hasRaisedExternalEvent, 1) == 0)
            {
                _doubleClickExternalEvent.Raise();
            }
        }

        /// <summary>
        /// Runs on Revit's thread and loops until UpdateUiWorker reports nothing left. The gate is
        /// reopened in finally, so an exception does not block later external events.
        /// </summary>
        private void UpdateUI(UIApplication application)
        {
            try
            {
                while (UpdateUiWorker(application))
                {
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
            finally
            {
                Interlocked.Exchange(ref _hasRaisedExternalEvent, 0);
            }
        }

        /// <summary>
        /// Pops the newest message, publishes it for its type, then clears the stack. Earlier
        /// queued messages are dropped. Example: A, B and C are pushed: C is published, A and B are
        /// discarded, and false is returned unless another push lands after the Clear.
        /// </summary>
        private bool UpdateUiWorker(UIApplication application)
        {
            RevitApp.UIApplication = application;

            if (!_pendingMessages.TryPop(out var message))
            {
                LOG.Debug("Could not get message off stack");
                return false;
            }

            ExternalEvent raisedExternalEvent = null;

            // The message is pushed back and the external event is re-raised only if the gate is
            // 0. During UpdateUI the gate is normally still 1, so this records which event applies
            // without raising it again.
            switch (message["type"])
            {
                case "message":
                    _pendingMessages.Push(message);
                    if (Interlocked.Exchange(ref _hasRaisedExternalEvent, 1) == 0)
                        _externalEvent.Raise();
                    raisedExternalEvent = _externalEvent;
                    break;
                case "drag":
                    _pendingMessages.Push(message);
                    if (Interlocked.Exchange(ref _hasRaisedExternalEvent, 1) == 0)
                        _dragExternalEvent.Raise();
                    raisedExternalEvent = _dragExternalEvent;
                    break;
                case "download":
                    _pendingMessages.Push(message);
                    if (Interlocked.Exchange(ref _hasRaisedExternalEvent, 1) == 0)
                        _downloadExternalEvent.Raise();
                    raisedExternalEvent = _downloadExternalEvent;
                    break;
                case "doubleclick":
                    _pendingMessages.Push(message);
                    if (Interlocked.Exchange(ref _hasRaisedExternalEvent, 1) == 0)
                        _doubleClickExternalEvent.Raise();
                    raisedExternalEvent = _doubleClickExternalEvent;
                    break;
            }

            // A type that matches none of the cases exactly (for example "Drag") has already been
            // popped, so it is discarded here and the loop ends.
            if (raisedExternalEvent == null)
            {
                return false;
            }

            var eventArgument = new UpdateEventArgs
            {
                UIApplication = application,
                Message = message
            };

            switch (message["type"])
            {
                case "message":
                    _pendingMessages.Clear();
                    // Listeners are told content is about to load before the list update is
                    // published.
                    EventAggregator.GetEvent<ContentPreloading>().Publish(true);
                    EventAggregator.GetEvent<UpdateList>().Publish(eventArgument);
                    break;
                case "drag":
                    _pendingMessages.Clear();
                    EventAggregator.GetEvent<ExternalDrag>().Publish(eventArgument);
                    break;
                case "download":
                    _pendingMessages.Clear();
                    EventAggregator.GetEvent<ExternalDownload>().Publish(eventArgument);
                    break;
                case "doubleclick":
                    _pendingMessages.Clear();
                    EventAggregator.GetEvent<ExternalDoubleClick>().Publish(eventArgument);
                    break;
            }

            // True only when messages arrived between the Clear above and this check, which sends
            // UpdateUI round again.
            return _pendingMessages.Count > 0;
        }
        
        /// <summary>
        /// Prefers the version reported by the analytics service, which must be a
        /// PluginAnalyticsService. When that is empty, it uses the entry assembly's version, and if
        /// that lookup throws it uses this assembly's version.
        /// </summary>
        private string GetVersion()
        {
            string version = ((PluginAnalyticsService)AnalyticsService).Version;

            if (!string.IsNullOrEmpty(version))
                return version;

            try
            {
                return Assembly.GetEntryAssembly().GetName().Version.ToString();
            }
            catch
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        /// <summary>
        /// Parses a constant on every call, so the result is always the same non-null value.
        /// </summary>
        public Guid? GetAppId()
        {
            return Guid.Parse("00000000-0000-0000-0000-000000000000");
        }

        public void ResetTaskFactory()
        {
        }
    }
}
