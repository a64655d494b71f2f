/*
 * Process entry point that sets process-wide HTTP settings and handles the launch arguments. If
 * another instance already holds the single-instance mutex, it brings that window forward and
 * returns. Otherwise it shows the splash screen, runs the external updater and waits for it, sets
 * the JSON defaults, migrates user settings, then creates and runs the App. The App's Startup
 * event makes the splash the main window, and its Exit event frees the mutex. The updater run and
 * the settings upgrade both finish before the WPF application starts.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using Avail.UI;
using Avail.UI.Presenters;
using Common.Logging;
using Hydrogen.Net.Core.Events;
using Hydrogen.Net.Core.Models.Analytics;

using Newtonsoft.Json;
using Hydrogen.Net.Core.Converters;
using AVAIL.Infrastructure.Events;
using AvailAnalytics.Activities;

namespace Avail
{
    public class Avail
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail");

        /// <summary>
        /// The entry point for the Avail desktop application
        /// </summary>
        /// <param name="args"></param>
        [STAThread]
        public static void Main(string[] args)
        {
            LOG.Debug("Avail Entry");
            var protocal = ServicePointManager.SecurityProtocol;

            // A server certificate is accepted only when SslPolicyErrors is None; this applies to
            // every connection made through ServicePointManager in the process.
            ServicePointManager.ServerCertificateValidationCallback =
                   new RemoteCertificateValidationCallback(
                        ( object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors ) =>
                        {
                            return sslPolicyErrors == SslPolicyErrors.None;
                        }
                   );

            // allow up to 10 concurrent connections at any time
            ServicePointManager.DefaultConnectionLimit = 10;

            // Arguments are handled before the instance check, so a second launch still hands a
            // link to the registered handler before it returns.
            AvailArgumentHandler.Handle(args);
            // IsApplicationRunning registers the wake-up message and tries to take the mutex for
            // up to 500 ms. A false result means this process now holds it.
            if (ApplicationRunningHelper.IsApplicationRunning())
            {
                ApplicationRunningHelper.BringToFront("avail desktop");
                return;
            }

            SplashScreenPresenter.ShowDialog();

            bool disableUpdateChecker;
            var disableUpdaterSetting = ConfigurationManager.AppSettings.Get("DisableUpdater");
            // If DisableUpdater is missing or not a valid boolean, TryParse leaves the flag false
            // and the update check runs. A value such as "True" disables the check, because the
            // parse ignores case.
            bool.TryParse(disableUpdaterSetting, out disableUpdateChecker);
            LaunchUpdater(!disableUpdateChecker);

            // These become the defaults for every JsonConvert call that passes no settings of its
            // own; MaxDepth limits nesting to 128 levels.
            JsonConvert.DefaultSettings = () =>
                new JsonSerializerSettings
                {
                    Converters = new List<JsonConverter>
                    {
                        new ClaimsIdentityConverter(),
                        new TupleConverter(),
                        new ChangeLogItemConverter(),
                        new ClaimConverter()
                    },
                    MaxDepth = 128
                };

            // Runs before App is created, so settings read during bootstrapping already see the
            // migrated values.
            UpgradeUserConfiguration();

            var app = new App(args);
            app.InitializeComponent();
            app.Exit += App_Exit;
            app.Startup += App_Startup;
            app.Run();
        }

        private static void UpgradeUserConfiguration()
        {
            // The flag is cleared and saved after the upgrade, so the copy runs once per reset of
            // the flag. UI settings are upgraded only when the main flag is set.
            if (Properties.Settings.Default.CallUpgrade)
            {
                Properties.Settings.Default.Upgrade();
                Properties.Settings.Default.CallUpgrade = false;
                if (UI.Properties.Settings.Default.CallUpgrade)
                {
                    UI.Properties.Settings.Default.Upgrade();
                    UI.Properties.Settings.Default.CallUpgrade = false;
                    UI.Properties.Settings.Default.Save();
                }
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Runs only when Avail.Updater.exe sits beside the executing assembly. When checking is
        /// enabled, it starts the updater without -d and waits at most 500 ms. It then always
        /// starts it with -d and waits without a limit, so startup blocks until that run exits.
        /// </summary>
        private static void LaunchUpdater(bool checkForUpdates)
        {
            Process proc = Process.GetCurrentProcess();
            LOG.DebugFormat("CurrentWorkingDirectory:{0}", proc.StartInfo.WorkingDirectory);
            string currentDirectory = new FileInfo(Assembly.GetExecutingAssembly().Location).Directory.FullName;
            var path = $"{currentDirectory}\\Avail.Updater.exe";
            if (File.Exists(path))
            {
                string beaconGuid = ConfigurationManager.AppSettings.Get("BeaconGuid");
                // ToString(4) keeps all four version parts, for example 1.2.3.4.
                string currentVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(4);
                string processArch = Environment.Is64BitProcess ? "64" : "32";
                int parentPid = proc.Id;
                string downloadPath = "0.0.0";

                if (checkForUpdates)
                {
                    var preprocessInfo = new ProcessStartInfo()
                    {
                        Arguments = $"-g {beaconGuid} -v {currentVersion} -a {processArch} -p {parentPid}",
                        WorkingDirectory = currentDirectory,
                        FileName = path
                    };

                    var preprocess = new Process() { StartInfo = preprocessInfo };
                    preprocess.Start();
                    preprocess.WaitForExit(500);
                }

                var processInfo = new ProcessStartInfo()
                {
                    Arguments = $"-g {beaconGuid} -v {currentVersion} -a {processArch} -p {parentPid} -d {downloadPath}",
                    WorkingDirectory = currentDirectory,
                    FileName = path
                };

                var process = new Process() { StartInfo = processInfo };
                process.Start();
                process.WaitForExit();
            }
        }

        private static void App_Startup(object sender, StartupEventArgs e)
        {
            // Base OnStartup raises this event before the bootstrapper runs, so the splash is the
            // main window until ShowWindow later replaces it with the main presenter's view.
            Application.Current.MainWindow = SplashScreenPresenter.SplashView;
        }

        private static void App_Exit(object sender, ExitEventArgs e)
        {
            LOG.Debug("Exiting AVAIL normally.");
            // Normal exit frees the mutex so that the next launch can take it.
            ApplicationRunningHelper.StopApplication();
        }
    }
}
