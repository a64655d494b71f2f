using System;
using System.Configuration;
using System.Linq;
using AVAIL.Infrastructure;
using CommonServiceLocator;

using System.IO;
using System.Windows;

using Avail.Plugin;
using Common.Logging;
using AVAIL.Infrastructure.Interfaces;
using System.Reflection;
using Avail.UI.Presenters;
using Microsoft.Extensions.DependencyInjection;
using AVAIL.Infrastructure.Modularity;

namespace Avail
{
    /// <summary>
    /// Handles the configuration of the service locator, initialize modules, and running any tasks
    /// </summary>
    internal partial class AvailBootstrapper
    {
        static readonly ILog LOG = LogManager.GetLogger("Avail");
        private MainWindowPresenter _mainWindowPresenter;
        private LoginPresenter _loginPresenter;
        private IServiceProvider _serviceProvider;

		/// <summary>
		/// Requires ConfigureServices to have registered IServiceLocator; otherwise this throws.
		/// </summary>
		private IServiceLocator Locator()
        {
            return _serviceProvider.GetRequiredService<IServiceLocator>();
        }

		/// <summary>
		/// Set in ShowWindow; null before then.
		/// </summary>
		public IAnalyticsService AnalyticsService
        {
            get;
            set;
        }

        public string[] Args { get; set; }

        public AvailBootstrapper(string[] args)
        {
            Args = args;
        }

        /// <summary>
        /// Configures the service locator, then initializes any modules, and then runs any startup tasks
        /// </summary>
        public void Run()
        {
            // Order matters: modules need the configured provider, and the window needs modules
            // already initialized.
            ConfigureServices();
            InitializeModules();
            ShowWindow();
        }

        /// <summary>
        /// Stops all processes in Avail before shutting down
        /// </summary>
        public void Shutdown()
        {
            // Requires Run to have configured the provider; throws if IElementService is not
            // registered.
            _serviceProvider.GetRequiredService<IElementService>().Stop();
        }

        /// <summary>
        /// Show Avail to the user and handle startup arguments
        /// </summary>
        protected async void ShowWindow()
        {
            var assemblyVersion = typeof(Avail).Assembly.GetName().Version;

            LOG.InfoFormat("AVAIL Desktop version: {0}", assemblyVersion);
            
            _mainWindowPresenter = _serviceProvider.GetRequiredService<MainWindowPresenter>();
            _loginPresenter = _serviceProvider.GetRequiredService<LoginPresenter>();
            // From here on the crash handler can report to analytics.
            AnalyticsService = _serviceProvider.GetRequiredService<IAnalyticsService>();

            // Stored before login so the presenter can read the launch arguments.
            MainWindowPresenter.StoreArgs(Args);
            bool loggedInResult = await _loginPresenter.PersistentLogin();

            // Replaces the splash as MainWindow.
            Application.Current.MainWindow = _mainWindowPresenter.View;

            if (UI.Helpers.StartupArgs.Minimized)
            {
                Application.Current.MainWindow.WindowState = WindowState.Minimized;
            }

            // Shown even for a minimized start so it exists before any hide below.
            Application.Current.MainWindow.Show();

            if (!loggedInResult)
            {
                _mainWindowPresenter.FullViewOpenHandler(_loginPresenter);
                _loginPresenter.OnLogin();
            }

            Application.Current.MainWindow.Activate();
            // Setting Topmost on and off raises the window above others without keeping it pinned.
            Application.Current.MainWindow.Topmost = true;
            Application.Current.MainWindow.Topmost = false;
            Application.Current.MainWindow.Focus();

            // Hidden only after a successful login; a minimized start that still needs login stays
            // visible.
            if (UI.Helpers.StartupArgs.Minimized & loggedInResult)
            {
                _mainWindowPresenter.View.Hide();
            }

            // one more check to ensure if the 'prompt login switch' is determined correctly. 
            if (!loggedInResult && UI.Helpers.StartupArgs.PromptLogin)
            {
                Application.Current.MainWindow.WindowState = WindowState.Normal;
                _mainWindowPresenter.View.Show();
            }
        }

        /// <summary>
        /// Initializes any modules present within the Avail addins directory
        /// </summary>
        protected void InitializeModules()
        {
            // A module that throws is logged and skipped, and the rest still initialize.
            foreach(Plugin.IModule module in _serviceProvider.GetServices<Plugin.IModule>())
            {
                try
                {
                    LOG.Info("Initializing Module: " + module.GetType().Name);
                    module.Initialize();
                }
                catch(Exception ex)
                {
                    LOG.Error("Failed to initialize Module - ERROR ", ex);
                }
            }

            // Add-ins that are not modules are started by the add-in service.
            try
            {
                _serviceProvider.GetRequiredService<IAddinService>().StartAddins();
            }
            catch (Exception ex)
            {
                LOG.Error("Failed to start the add-ins - ERROR ", ex);
            }
        }

        /// <summary>
        /// Gets the configured addins directory.
        /// </summary>
        /// <returns>The addins path, or an empty string if it is not configured or does not exist.</returns>
        string AddinsDirectory()
        {
            var addinsPath = string.Empty;
            // A missing key leaves the path empty.
            if (ConfigurationManager.AppSettings.AllKeys.Contains("AddinLocation"))
            {
                addinsPath = ConfigurationManager.AppSettings["AddinLocation"];
            }

            // fall back to an empty path when the configured folder does not exist
            if (!Directory.Exists(addinsPath))
            {
                addinsPath = string.Empty;
            }
            return addinsPath;
        }

        /// <summary>
        /// Configures the modules in the module catalog, getting them ready for initialization.
        /// </summary>
        /// <returns>A module catalog to be used for initialization.</returns>
        protected IModuleCatalog ConfigureModuleCatalog(IServiceCollection services)
        {
            try
            {
                var dir = new DirectoryInfo(AddinsDirectory());
                if (!Directory.Exists(dir.FullName))
                {
                    Directory.CreateDirectory(dir.FullName);
                }
            } catch (Exception ex)
            {
                LOG.Error(ex);
            }

            // AddinsDirectory is read again, so the module path may be empty.
            var dirCatalog = new DirectorySubPathModuleCatalog() { ModulePath = AddinsDirectory() };
            Type moduleType = typeof(UI.ModuleEntry);
            // UI.ModuleEntry is always added, whatever the folder holds; WhenAvailable starts it
            // without an explicit request.
            dirCatalog.AddModule(new ModuleInfo() { ModuleName = moduleType.FullName, ModuleType = moduleType.AssemblyQualifiedName, InitializationMode = InitializationMode.WhenAvailable });
            return dirCatalog;
        }
    }
    
    internal class Logger
    {

        static readonly ILog log = LogManager.GetLogger(typeof(App));
    }
}
