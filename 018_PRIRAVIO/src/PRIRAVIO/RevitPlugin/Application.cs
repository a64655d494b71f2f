/*
 * Runs the Revit external application that sets up the add-in. OnStartup builds the ribbon panel
 * and its buttons, creates the dependency-injection container and the per-version module catalog,
 * reads configuration and sets process-wide JSON and network settings. It then registers the
 * dockable pane, the context menu and the event subscriptions, and starts the desktop application
 * when it is installed but not running. Work that needs a UIApplication waits for the first Idling
 * event, whose handler removes itself, stores the UIApplication, reapplies the network settings
 * and logs the loaded add-ins. Later events restyle the main ribbon button on connection changes
 * and write settings changes to the config file, and OnShutdown publishes an exit event and stops
 * the plugin client.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Modularity;
using Avail.Plugin;
using AVAIL.Infrastructure.Events;
using Avail.RevitPlugin.UI;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Interfaces;
using IPluginService = Avail.RevitPlugin.UI.Interfaces.IPluginService;
using Avail.RevitPlugin.UI.Presenters;
using Avail.RevitPlugin.UI.Properties;
using Avail.RevitPlugin.UI.RevitCommands;
using Avail.RevitPlugin.UI.Services;
using Avail.RevitPlugin.UI.Utils;
using Avail.RevitPlugin.UI.ViewModels;
using AVAIL.UI.Core;
using Avail.RevitPlugin.UI.Converters;
using AVAIL.UI.Core.Events;
using AVAIL.UI.Core.Extensions;
using AVAIL.UI.Core.Helpers;
using AVAIL.UI.Core.Presenters;
using Common.Logging;
using Hydrogen.Net.Core.Converters;
using Hydrogen.Net.Core.Events;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Color = System.Windows.Media.Color;
using EventArgs = System.EventArgs;
using Point = System.Drawing.Point;
using RevitDrawing = Autodesk.Revit.DB;

namespace Avail.RevitPlugin
{
    /// <summary>
    /// Revit calls OnStartup when it loads the add-in and OnShutdown when it closes. The
    /// constructor records the instance so static callers can reach it through Instance.
    /// </summary>
    public class Application : IExternalApplication
    {
        /// <summary>
        /// Assigned once in ConfigureServices during OnStartup. It stays null if startup fails
        /// before that step.
        /// </summary>
        public IServiceProvider ServiceProvider { get; set; }

        /// <summary>
        /// The IPluginService registration cast to its concrete type. OnStartup uses its analytics
        /// service and OnShutdown calls StopClient on it.
        /// </summary>
        private PluginService _pluginService;
        private IAddinService _addinService;
        /// <summary>
        /// Static, and fetched again in Initialize and LogStartupData after Logger.Setup has run,
        /// so later calls use the logger obtained after setup.
        /// </summary>
        protected static ILog LOG = LogManager.GetLogger("Priravio.RevitPlugin");
        /// <summary>
        /// OnStartup replaces this with Revit's VersionNumber before ConfigureServices runs. The
        /// add-ins folder, the module path and the analytics version therefore follow the running
        /// Revit, not this default.
        /// </summary>
        private static string _version = "2025";
        private ProjectNavigatorPresenter _mainPresenter;
        private UIControlledApplication _uiControlledApplication;
        /// <summary>
        /// Set by the constructor and returned by Instance; each new Application overwrites it.
        /// </summary>
        internal static Application _application = null;
        /// <summary>
        /// ConfigureModuleCatalog appends _version to this path, giving one module folder per Revit
        /// version.
        /// </summary>
        protected const string ADDINS_DIRECTORY = "C:\\ProgramData\\Priravio\\PRIRAVIO Browser for Revit\\addins";

        public Application()
        {
            _application = this;
        }

        /// <summary>
        /// Any failure is logged and shutdown still reports Succeeded. This includes a null
        /// _pluginService when OnStartup failed before ConfigureServices.
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            try
            {
                EventAggregator.GetEvent<ApplicationExitingEvent>().Publish(new ApplicationExitingEventArgs());
                _pluginService.StopClient();
            }
            catch (Exception e)
            {
                LOG.Error("Failed to send shutdown event", e);
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// The order of steps matters. _version must be set before ConfigureServices builds the
        /// per-version catalog, LogStartupData reads the add-in service resolved there, and
        /// _mainPresenter must exist before TrySetupEvents hands it to the context menu. Any
        /// exception skips the remaining steps, writes a crash file and returns Failed.
        /// </summary>
        public Result OnStartup(UIControlledApplication application)
        {
            try
            {
                // Runs first so the Idling hook and logging are in place before anything else
                // logs.
                Initialize(application);

                LOG.Info(@"Starting PRIRAVIO Browser Registration");

                var services = new ServiceCollection();

                RibbonPanel ribbonPanel = CreateRibbonPanel(application);

                // Null when the desktop application is not found. That null clears
                // HasAvailInstalled and also hides the desktop and reconnect buttons in
                // CreatePriravioToggleButton.
                AvailDesktopInfo priravioDesktopInfo = AvailDesktop.GetAvailDesktopInfo(AvailDesktop.DISPLAY_NAME);

                RevitApp.HasAvailInstalled = priravioDesktopInfo != null;

                CreatePriravioToggleButton(ribbonPanel, priravioDesktopInfo);

                _uiControlledApplication = application;
                // ConfigureServices, a few lines below, reads this value for the add-ins folder.
                _version = application.ControlledApplication.VersionNumber;

                ConfigureServices(services);

                LogStartupData(application);

                try
                {
                    // Takes the file version of the assembly that called OnStartup; if that fails,
                    // it falls back to that assembly's version.
                    RevitApp.RevitFileVersion = new Version(FileVersionInfo.GetVersionInfo(Assembly.GetCallingAssembly().Location).FileVersion);
                }
                catch (Exception e)
                {
                    LOG.Error("Unable to get FileVersion of Revit assembly - ERROR ", e);
                    RevitApp.RevitFileVersion = Assembly.GetCallingAssembly().GetName().Version;
                }

                string priravioFileVersion;
                try
                {
                    priravioFileVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    priravioFileVersion = priravioFileVersion.Remove(priravioFileVersion.Length - 1, 1) + _version;
                    _pluginService.AnalyticsService.Version = priravioFileVersion;
                    _pluginService.AnalyticsService.VersionYear = _version;
                }
                catch (Exception e)
                {
                    LOG.Error(e);
                }

                InitializeTempDirectory();


                ApplicationContext.Application = Hydrogen.Net.Services.Application.REVIT;
                // GetAppId returns null, so a new Guid is generated on every startup.
                ApplicationContext.PluginId = GetAppId() ?? Guid.NewGuid();

                // Configure json to use custom class converters for serialization and deserialization.
                JsonConvert.DefaultSettings = () => new JsonSerializerSettings()
                {
                    Converters = new List<JsonConverter>
                    {
                        new ClaimsIdentityConverter(),
                        new TupleConverter(),
                        new ClaimConverter(),
                        new ConcreteListType2Converter<AVAIL.Infrastructure.Interfaces.IChannel, Hydrogen.Net.Core.Models.Channel>(),
                        new ConcreteListType2Converter<AVAIL.Infrastructure.Interfaces.IParameter, Hydrogen.Net.Core.Models.Parameter>(),
                        new ConcreteListType2Converter<AVAIL.Infrastructure.Interfaces.ILocation, Hydrogen.Net.Core.Models.Location>(),
                    },
                };

                // reload user settings in case the Revit version has changed
                UpgradeUserConfiguration();

                // A missing or unparseable value makes TryParse fail, which leaves the feature on;
                // only a value that parses as false turns it off. Example: an absent key gives
                // true, False gives false, and yes gives true.
                RevitApp.ExtensibleStorageEnabled = !bool.TryParse(GetConfigProperty("ExtensibleStorage", typeof(Application)), out var isOverridden) || isOverridden;
                // AutoLaunch follows the same rule: it is on unless the setting parses as false.
                RevitApp.LaunchOnStartup = !bool.TryParse(GetConfigProperty("AutoLaunch", typeof(Application)), out var shouldAutoLaunch) || shouldAutoLaunch;

                // Resolved from the container built in ConfigureServices. Its View becomes the
                // content of the dockable pane registered next.
                _mainPresenter = ServiceProvider.GetService<ProjectNavigatorPresenter>();

                ToggleCommand.RegisterDockablePane(_uiControlledApplication, _mainPresenter.View);

                // Applied here and again on the first Idling event.
                SetServicePointProtocol();

                TrySetupEvents(application);

                // Starts the desktop application minimized with login arguments, and only when it
                // is installed and not already running.
                if (AvailDesktop.IsAvailDesktopInstalled() && !AvailDesktop.IsAvailDesktopRunning())
                {
                    AvailDesktop.LaunchAvailDesktop("-minimized -login", true);
                }

                return Result.Succeeded;
            }
            catch (Exception e)
            {
                // Writes a timestamped crash file before logging, then reports Failed to Revit.
                LogCrash(e);
                LOG.Error(e);
                return Result.Failed;
            }
        }

        /// <summary>
        /// Registers the catalog and the collection itself as singletons, adds the module
        /// infrastructure and UI services, then builds the provider. Module start-up runs last, and
        /// its failures are logged without aborting OnStartup.
        /// </summary>
        private void ConfigureServices(ServiceCollection services)
        {
            IModuleCatalog moduleCatalog = ConfigureModuleCatalog(services);

            services.AddSingleton(moduleCatalog);
            services.AddSingleton<IServiceCollection>(services);
            services.AddSingleton<IModuleInitializer, ModuleInitializer>();
            services.AddSingleton<IModuleManager, ModuleManager>();
            services.AddPriravioUI();

            ServiceProvider = services.BuildServiceProvider();

            // Direct cast to the concrete type. A different IPluginService implementation would
            // throw InvalidCastException and send OnStartup to its crash path.
            _pluginService = (PluginService)ServiceProvider.GetService<IPluginService>();
            _addinService = ServiceProvider.GetService<IAddinService>();

            try
            {
                ServiceProvider.GetService<IModuleManager>().Run();
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// Returns null, so OnStartup falls back to a new Guid.
        /// </summary>
        private Guid? GetAppId()
        {
            return default;
        }

        /// <summary>
        /// Ensures the per-version add-ins folder exists, then returns a catalog with ModulePath
        /// set to that folder and two modules added from types in this code. A failure to create
        /// the folder is only logged, and the catalog is still built with that path.
        /// </summary>
        protected IModuleCatalog ConfigureModuleCatalog(ServiceCollection services)
        {
            try
            {
                var directory = new DirectoryInfo(Path.Combine(ADDINS_DIRECTORY, _version));
                if (!Directory.Exists(directory.FullName))
                {
                    Directory.CreateDirectory(directory.FullName);
                }
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }

            var moduleCatalog = new DirectorySubPathModuleCatalog();
            moduleCatalog.ModulePath = Path.Combine(ADDINS_DIRECTORY, _version);

            // Add the main module here.
            Type priravioModule = typeof(PriravioModuleEntry);
            moduleCatalog.AddModule(new ModuleInfo()
            {
                ModuleName = priravioModule.FullName,
                ModuleType = priravioModule.AssemblyQualifiedName,
                InitializationMode = InitializationMode.WhenAvailable,
            });

            Type fabricationModule = typeof(UI.Modules.FabricationModuleEntry);
            moduleCatalog.AddModule(new ModuleInfo()
            {
                ModuleName = fabricationModule.FullName,
                ModuleType = fabricationModule.AssemblyQualifiedName,
                InitializationMode = InitializationMode.WhenAvailable,
            });

            return moduleCatalog;
        }


        /// <summary>
        /// A VersionNumber that does not parse leaves RevitVersion at 0. LogCrash uses that value
        /// in its folder name.
        /// </summary>
        private void Initialize(UIControlledApplication application)
        {
            RevitApp.UIControlledApplication = application;

            // OnIdling removes itself on its first call, so this subscription runs once, on
            // Revit's first idle.
            RevitApp.UIControlledApplication.Idling += OnIdling;

            int.TryParse(application.ControlledApplication.VersionNumber, out int revitVersion);
            RevitApp.RevitVersion = revitVersion;


            var logger = new Logger();
            logger.Setup("INFO");
            LOG = LogManager.GetLogger("Priravio.RevitPlugin");
        }

        /// <summary>
        /// Writes the new level into the GeneralSettings section so it persists, then applies it to
        /// the running logger. An error in either step is logged, and the runtime level may stay
        /// unchanged.
        /// </summary>
        private void ChangeLoggerLevelHandler(AVAIL.UI.Core.Events.AvailEvents.ChangeLoggerLevelEventArgs args)
        {
            try
            {
                var configFile = new ConfigFile(Constants.CONFIG_FILE_PATH);

                var generalSettings = configFile.GetSection<GeneralSettingsSection>("GeneralSettings");
                generalSettings.LoggerLevel = args.LoggerLevel;
                configFile.SetSection(generalSettings, "GeneralSettings");

                Logger.ChangeLogLevel(args.LoggerLevel);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// Only writes the flag to the config file; nothing here changes the running session.
        /// </summary>
        private void EnableExperimentalHandler(AVAIL.UI.Core.Events.AvailEvents.EnableExperimentalEventArgs args)
        {
            try
            {
                var configFile = new ConfigFile(Constants.CONFIG_FILE_PATH);

                var generalSettings = configFile.GetSection<GeneralSettingsSection>("GeneralSettings");
                generalSettings.IsExperimental = args.IsEnabled;
                configFile.SetSection(generalSettings, "GeneralSettings");
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// Uses three independent try blocks. A failed connectivity check leaves isConnected false,
        /// and a failed subscription or publish does not stop the context menu from being
        /// registered.
        /// </summary>
        private void TrySetupEvents(UIControlledApplication application)
        {
            var isConnected = false;
            try
            {
                isConnected = AVAIL.UI.Core.Helpers.Utils.CheckForInternetConnection();
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }

            try
            {
                EventAggregator.GetEvent<AVAIL.UI.Core.Events.AvailEvents.ChangeLoggerLevelEvent>().TrySubscribe(ChangeLoggerLevelHandler);
                EventAggregator.GetEvent<AVAIL.UI.Core.Events.AvailEvents.EnableExperimentalEvent>().TrySubscribe(EnableExperimentalHandler);
                EventAggregator.GetEvent<Avail.RevitPlugin.UI.Events.AvailEvents.ConnectionChange>().Subscribe(ConnectionStateChangedHandler);
                // Publishes the connectivity result found above as the starting connection status.
                EventAggregator.GetEvent<AVAIL.UI.Core.Events.AvailEvents.ConnectionStatusEvent>().Publish(new AVAIL.UI.Core.Events.AvailEvents.ConnectionStatusEventArgs { IsConnected = isConnected });
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
            
            try
            {
                // Needs _mainPresenter, which OnStartup resolves before calling this method.
                application.RegisterContextMenu("PRIRAVIO for Revit", new ContextMenuCreator(_mainPresenter));
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        private async void OnIdling(object sender, IdlingEventArgs e)
        {
            // unsub
            RevitApp.UIControlledApplication.Idling -= OnIdling;

            // The Idling sender is the UIApplication. It is stored for later ribbon lookups, such
            // as GetRibbonPanel in ConnectionStateChangedHandler.
            var app = sender as UIApplication;
            if (app != null)
            {
                RevitApp.UIApplication = app;
                AvailDesktop.MainWindowHandle = RevitApp.MainWindowHandle;
            }


            // This needs to be done on Idle.
            SetServicePointProtocol();

            LogAddins(RevitApp.UIControlledApplication);

            // The username log and the focus subscription share one try with an empty catch. Any
            // exception here, including one from a null app, skips the subscription without a log
            // entry.
            try
            {
                LOG.Info(@"Revit Username: " + app.Application.Username);
                RevitApp.UIControlledApplication.DockableFrameFocusChanged += DockableFrameFocusChanged;
            }
            catch
            {
            }

            LOG.Info(@"Completed PRIRAVIO for Revit Registration");
        }

        /// <summary>
        /// Saves focus changes only for this add-in's dockable pane; other panes are ignored.
        /// </summary>
        private void DockableFrameFocusChanged(object sender, DockableFrameFocusChangedEventArgs args)
        {
            try
            {
                if (args.PaneId == new DockablePaneId(AvailDockPanel.DOCKABLE_PANE_GUID))
                {
                    ToggleCommand.SavePanelFocusedState(args.FocusGained);
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// ServicePointManager settings apply to the whole process. The |= keeps any protocols
        /// already enabled and adds TLS 1.1 and 1.2. The callback accepts a certificate only when
        /// SslPolicyErrors is None, and each endpoint gets at most 10 concurrent connections.
        /// </summary>
        private void SetServicePointProtocol()
        {
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback = (o, certificate, chain, errors) => errors == SslPolicyErrors.None;
            ServicePointManager.DefaultConnectionLimit = 10;
        }

        /// <summary>
        /// Logs version information and addins that failed to load on startup
        /// </summary>
        /// <param name="app"></param>
        private void LogStartupData(UIControlledApplication app)
        {
            LOG = LogManager.GetLogger("Priravio.RevitPlugin");

            LOG.Info($"OSVersion: {Environment.OSVersion}");
            LOG.Info(@"Revit Version Build:  " + app.ControlledApplication.VersionBuild);
            LOG.Info(@"Revit Version Name:   " + app.ControlledApplication.VersionName);
            LOG.Info(@"Revit Version Number: " + app.ControlledApplication.VersionNumber);
            LOG.Info(@"Revit Journal Location:  " + app.ControlledApplication.RecordingJournalFilename);

            DotNetVersions.LogDotNetVersions();

            // Depends on _addinService, which ConfigureServices sets, so OnStartup calls this
            // method after that step.
            foreach (var failedAddin in _addinService.GetFailedAddins())
            {
                LOG.Warn("Failed to load addin: " + failedAddin.Item1 + " - " + failedAddin.Item2);
            }
        }

        /// <summary>
        /// Logs all addins in the Revit session
        /// </summary>
        /// <param name="app"></param>
        private void LogAddins(UIControlledApplication app)
        {
            // Builds two text blocks and logs each as one multi-line entry. The first lists every
            // loaded external application with its assembly path and referenced assemblies; the
            // second lists every assembly in the AppDomain with its GAC flag. Any exception drops
            // both blocks.
            try
            {
                List<string> addinInformation = new List<string>();
                List<string> assemblyInformation = new List<string>();

                addinInformation.Add($"Loaded Addins: {app.LoadedApplications.Size} addins");
                var iterator = app.LoadedApplications.ForwardIterator();
                iterator.Reset();
                while (iterator.MoveNext())
                {
                    var addin = iterator.Current.GetType();
                    addinInformation.Add($"\t{addin} | {addin.Assembly.Location}");
                    foreach (var dependentAssembly in addin.Assembly.GetReferencedAssemblies())
                    {
                        addinInformation.Add("\t\t" + dependentAssembly.FullName);
                    }
                }

                assemblyInformation.Add($"Loaded Assemblies: {AppDomain.CurrentDomain.GetAssemblies().Length} assemblies");

                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    assemblyInformation.Add($"\t{assembly.FullName} | GAC={assembly.GlobalAssemblyCache}");
                }

                LOG.Info(string.Join("\n", addinInformation));
                LOG.Info(string.Join("\n", assemblyInformation));
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// The main button shows the normal icon and tooltip, or the warning icon and not-installed
        /// tooltip when IsAvailDesktopInstalled is false. Its contextual help opens
        /// Constants.HELP_URL.
        /// </summary>
        private void CreatePriravioToggleButton(RibbonPanel panel, AvailDesktopInfo priravioDesktopInfo)
        {
            var isPriravioInstalled = AvailDesktop.IsAvailDesktopInstalled();

            var btnData = new PushButtonData(Constants.RIBBON_BROWSE_PROJECT, Constants.RIBBON_BROWSE_PROJECT, typeof(ProjectNavigatorPresenter).Assembly.Location, Constants.RIBBON_COMMAND_TOGGLE)
            {
                LargeImage = GetLargeImage(Resources.priravio_ico.GetHbitmap()),
                Image = GetImage(Resources.priravio_ico.GetHbitmap()),
                ToolTip = Constants.TOOLTIP_LAUNCH_PRIRAVIO,
            };

            btnData.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, Constants.HELP_URL));

            if (!isPriravioInstalled)
            {
                btnData.LargeImage = GetLargeImage(Resources.priravio_warning_ico.GetHbitmap());
                btnData.Image = GetImage(Resources.priravio_warning_ico.GetHbitmap());
                btnData.ToolTip = Constants.TOOLTIP_PRIRAVIO_NOT_INSTALLED;
            }

            var priravioToggle = panel.AddItem(btnData) as PushButton;

            priravioToggle.Enabled = true;

            var stackItems = new List<PushButtonData>();

            // The desktop and reconnect buttons are added only when desktop info exists and its
            // search bar is visible.
            if (priravioDesktopInfo != null && priravioDesktopInfo.IsSearchBarVisible())
            {
                var desktopDataToggle = new PushButtonData(Constants.RIBBON_OPEN_DESKTOP, Constants.RIBBON_OPEN_DESKTOP, typeof(ProjectNavigatorPresenter).Assembly.Location, Constants.RIBBON_COMMAND_LAUNCH_PRIRAVIO)
                {
                    LargeImage = GetLargeImage(Resources.priravio_launch_ico.GetHbitmap()),
                    Image = GetImage(Resources.priravio_launch_ico.GetHbitmap()),
                    ToolTip = Constants.TOOLTIP_LAUNCH_PRIRAVIO,
                };
                stackItems.Add(desktopDataToggle);

                var desktopReconnectToggle = new PushButtonData(Constants.RIBBON_RECONNECT, Constants.RIBBON_RECONNECT, typeof(ProjectNavigatorPresenter).Assembly.Location, Constants.RIBBON_COMMAND_RECONNECT)
                {
                    LargeImage = GetLargeImage(Resources.refresh_ico.GetHbitmap()),
                    Image = GetImage(Resources.refresh_ico.GetHbitmap()),
                    ToolTip = Constants.TOOLTIP_RECONNECT,
                };
                stackItems.Add(desktopReconnectToggle);
            }

            var aboutToggle = new PushButtonData(Constants.RIBBON_ABOUT, Constants.RIBBON_ABOUT, typeof(ProjectNavigatorPresenter).Assembly.Location, Constants.RIBBON_COMMAND_ABOUT)
            {
                LargeImage = GetLargeImage(Resources.info_ico.GetHbitmap()),
                Image = GetImage(Resources.info_ico.GetHbitmap()),
                ToolTip = Constants.TOOLTIP_ABOUT,
            };
            stackItems.Add(aboutToggle);

            // Revit puts every item added after AddSlideOut into the panel's slide-out. The
            // stacked buttons and the batch thumbnail button below all land there.
            panel.AddSlideOut();

            // Revit stacks only two or three items. With the desktop buttons the list holds three.
            // Without them only About remains, which falls to the error branch and is never added.
            if (stackItems.Count == 2)
            {
                panel.AddStackedItems(stackItems[0], stackItems[1]);
            }
            else if (stackItems.Count == 3)
            {
                panel.AddStackedItems(stackItems[0], stackItems[1], stackItems[2]);
            }
            else
            {
                LOG.Error("Cound not load any ribbon stack items");
            }

            // Batch thumbnail generation sits in the slide-out; its availability class enables it
            // only for users allowed to see the thumbnail generator.
            var batchThumbnailsData = new PushButtonData(Constants.RIBBON_BATCH_THUMBNAILS, Constants.RIBBON_BATCH_THUMBNAILS, typeof(ProjectNavigatorPresenter).Assembly.Location, Constants.RIBBON_COMMAND_BATCH_THUMBNAILS)
            {
                ToolTip = Constants.TOOLTIP_BATCH_THUMBNAILS,
                AvailabilityClassName = Constants.RIBBON_AVAILABILITY_BATCH_THUMBNAILS,
            };
            panel.AddItem(batchThumbnailsData);
        }

        /// <summary>
        /// Revit places this panel on the Add-Ins tab; GetRibbonPanel later finds it there by the
        /// same name.
        /// </summary>
        protected RibbonPanel CreateRibbonPanel(UIControlledApplication application)
        {
            return application.CreateRibbonPanel("PRIRAVIO for Revit");
        }

        /// <summary>
        /// Returns null when no panel on the Add-Ins tab has this name.
        /// </summary>
        protected RibbonPanel GetRibbonPanel(UIApplication application)
        {
            return application.GetRibbonPanels(Tab.AddIns).FirstOrDefault(x => x.Name == "PRIRAVIO for Revit");
        }

        /// <summary>
        /// Converts a GDI bitmap handle into a WPF BitmapSource scaled to 16 by 16 pixels for the
        /// small ribbon image.
        /// </summary>
        private BitmapSource GetImage(IntPtr bm)
        {
            return Imaging.CreateBitmapSourceFromHBitmap(
                bm,
                IntPtr.Zero, System.Windows.Int32Rect.Empty,
                BitmapSizeOptions.FromWidthAndHeight(16, 16));
        }

        /// <summary>
        /// Same conversion at 32 by 32 pixels for the large ribbon image.
        /// </summary>
        private BitmapSource GetLargeImage(IntPtr bm)
        {
            return Imaging.CreateBitmapSourceFromHBitmap(
                bm,
                IntPtr.Zero, System.Windows.Int32Rect.Empty,
                BitmapSizeOptions.FromWidthAndHeight(32, 32));
        }

        /// <summary>
        /// The last state passed to ConnectionStateChangedHandler. It starts false, so the first
        /// connected notification restores the normal button.
        /// </summary>
        bool _isConnected = false;

        /// <summary>
        /// Chooses the branch by comparing RevitApp.IsConnected with the stored state, and the
        /// finally block stores the argument even if the update throws. Example: stored false with
        /// IsConnected true restores the normal text and icon; stored true with false switches to
        /// launch text and the warning icon; equal values change nothing.
        /// </summary>
        private void ConnectionStateChangedHandler(bool isConnected)
        {
            try
            {
                // Finds the main button by name on this add-in's panel. A missing panel or button
                // makes the property sets below throw, which is caught and logged.
                var priravioModule = GetRibbonPanel(RevitApp.UIApplication).GetItems().FirstOrDefault(x => x.Name == Constants.RIBBON_BROWSE_PROJECT) as PushButton;
                if (RevitApp.IsConnected && _isConnected != RevitApp.IsConnected)
                {
                    // If the addin is attached and we were not connected, but now we are.
                    LOG.Info("PRIRAVIO for Revit has CONNECTED to PRIRAVIO Desktop");
                    priravioModule.ItemText = Constants.RIBBON_BROWSE_PROJECT;
                    priravioModule.ToolTip = Constants.TOOLTIP_OPEN_PRIRAVIO;
                    priravioModule.LargeImage = GetLargeImage(Resources.priravio_ico.GetHbitmap());
                    priravioModule.Image = GetImage(Resources.priravio_ico.GetHbitmap());
                }
                else if (!RevitApp.IsConnected && _isConnected != RevitApp.IsConnected)
                {
                    // If the addin is attached and we were connected, but now we are not.
                    LOG.Info("PRIRAVIO for Revit has DISCONNECTED from PRIRAVIO Desktop");
                    priravioModule.ItemText = Constants.RIBBON_LAUNCH_PRIRAVIO;
                    priravioModule.ToolTip = Constants.TOOLTIP_PRIRAVIO_DISCONNECTED;
                    priravioModule.LargeImage = GetLargeImage(Resources.priravio_warning_ico.GetHbitmap());
                    priravioModule.Image = GetImage(Resources.priravio_warning_ico.GetHbitmap());
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
            finally
            {
                _isConnected = isConnected;
            }
        }

        /// <summary>
        /// Creates the temp upgrade folder when it is missing. A failure is only logged, and
        /// startup continues.
        /// </summary>
        private void InitializeTempDirectory()
        {
            try
            {
                var directory = new DirectoryInfo(PathUtils.GetTempUpgradeDirectory());
                if (!directory.Exists)
                {
                    Directory.CreateDirectory(directory.FullName);
                }
            }
            catch (Exception exception)
            {
                LOG.Error("Failed to create temp directory - ERROR ", exception);
            }
        }

        /// <summary>
        /// Writes a report under an app-data folder for this Revit version, named by local time to
        /// the second, so two crashes in the same second share one file. The report holds both the
        /// plain exception text and the ToDetailedString output. A failure here is only logged.
        /// </summary>
        private void LogCrash(Exception crashException)
        {
            try
            {
                var mainFolderPath = AVAIL.Infrastructure.Utility.Environment.AvailAppData(new[] { "PRIRAVIO.Revit", RevitApp.RevitVersion.ToString() });
                Directory.CreateDirectory(mainFolderPath);
                var filePath = mainFolderPath + $"\\crash-{DateTime.Now:yyyy-MM-dd-HH-mm-ss}.txt";
                if (!File.Exists(filePath))
                {
                    // Create a file to write to.
                    File.Create(filePath).Dispose();
                }
                // AppendText adds to any existing report, and the separator lines mark where each
                // crash starts.
                using (StreamWriter sw = File.AppendText(filePath))
                {
                    sw.WriteLine(
                        $"--------------------- Exception Details on {DateTime.Now} --------------------------");
                    sw.WriteLine(
                        "-------------------------------------------------------------------------------------");
                    sw.WriteLine(Environment.NewLine);
                    sw.WriteLine(crashException.ToString());
                    sw.WriteLine(Environment.NewLine);
                    sw.WriteLine(
                        "------------------------------ Detailed Exception -----------------------------------");
                    sw.WriteLine(Environment.NewLine);
                    sw.WriteLine(crashException.ToDetailedString());
                    sw.WriteLine(Environment.NewLine);
                    sw.WriteLine(
                        "------------------------------------- End -------------------------------------------");
                    sw.WriteLine(Environment.NewLine);
                    sw.Flush();
                    sw.Close();
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// Runs only when the plugin's own CallUpgrade flag is set. It then upgrades these settings
        /// and clears the flag, upgrades and saves the UI and Core settings if their own flags are
        /// set, and saves the plugin settings last.
        /// </summary>
        private static void UpgradeUserConfiguration()
        {
            try
            {
                if (Properties.Settings.Default.CallUpgrade)
                {
                    Properties.Settings.Default.Upgrade();
                    Properties.Settings.Default.CallUpgrade = false;
                    if (Avail.RevitPlugin.UI.Properties.Settings.Default.CallUpgrade)
                    {
                        Avail.RevitPlugin.UI.Properties.Settings.Default.Upgrade();
                        Avail.RevitPlugin.UI.Properties.Settings.Default.CallUpgrade = false;
                        Avail.RevitPlugin.UI.Properties.Settings.Default.Save();
                    }

                    if (AVAIL.UI.Core.Properties.Settings.Default.CallUpgrade)
                    {
                        AVAIL.UI.Core.Properties.Settings.Default.Upgrade();
                        AVAIL.UI.Core.Properties.Settings.Default.CallUpgrade = false;
                        AVAIL.UI.Core.Properties.Settings.Default.Save();
                    }
                    Properties.Settings.Default.Save();
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// Gets the setting from the executing assembly config file
        /// and assumes the release version if the executing assembly version is different.
        /// For example, if Priravio.RevitPlugin.2025.dll tries to get the key:X - the method will
        /// get the setting from Priravio.RevitPlugin.dll.config file
        /// </summary>
        /// <param name="key"></param>
        /// <param name="type">The type to interrogate for its current executing config file. This is here to assure the correct config file is used.</param>
        /// <returns></returns>
        public static string GetConfigProperty(string key, Type type)
        {
            // Returns null when the key is absent or the config cannot be opened. The startup
            // flags treat that null as unparseable, which leaves them on.
            string source = null;
            try
            {
                Configuration config = GetConfig(type);
                if (config.AppSettings.Settings[key] != null)
                {
                    source = config.AppSettings.Settings[key].Value;
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
            return source;
        }

        private static Configuration GetConfig(Type type)
        {
            // Takes the first run of digits anywhere in the assembly path. For
            // "D:\Addins\Priravio.RevitPlugin.2025.dll" the match is "2025", so the config read is
            // "D:\Addins\Priravio.RevitPlugin.dll.config".
            var matchRegEx = Regex.Match(type.Assembly.Location, @"\d+");
            var configLocation = type.Assembly.Location + ".config";
            if (!string.IsNullOrEmpty(matchRegEx.Value))
            {
                // Replace removes every occurrence of a dot followed by the matched digits. With
                // no digits in the path, the config file named after the assembly is used
                // unchanged.
                configLocation = configLocation.Replace("." + matchRegEx.Value, string.Empty);
            }
            // Opens that file as an exe-level configuration, without any user-level override
            // files.
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = configLocation }, ConfigurationUserLevel.None);
        }

        /// <summary>
        /// Returns the most recently constructed Application, or null before one exists.
        /// </summary>
        public static Application Instance => _application;
    }
}
