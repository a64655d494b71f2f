/*
 * Hosts the WPF application object. The constructor creates the bootstrapper and hooks a
 * process-wide handler for unhandled exceptions. Startup configures logging, runs the
 * bootstrapper, and makes the current culture the default language for framework elements. Exit
 * publishes an exiting event, then shuts the bootstrapper down and swallows any error. The fatal
 * handler logs the failure, tries to report it to analytics, shows a message box, frees the
 * single-instance mutex and ends the process.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Windows;
using System.Windows.Markup;

using AVAIL.Infrastructure.Events;

using Common.Logging;

using log4net.Config;

using Hydrogen.Net.Core.Events;
using Hydrogen.Net.Core.Models.Analytics;
using Avail.UI.Commands;

namespace Avail
{
    public partial class App
    {
        /// <summary>
        /// Created in the constructor from the command line arguments. OnStartup runs it, OnExit
        /// shuts it down, and the fatal handler reads its AnalyticsService, which stays null until
        /// the bootstrapper resolves it.
        /// </summary>
        private readonly AvailBootstrapper _bootstrapper;

        private static readonly ILog LOG = LogManager.GetLogger("Avail");

        /// <summary>
        /// Outer Application responsible for bootstrapping.
        /// </summary>
        /// <param name="args"></param>
        public App(string[] args)
        {
            _bootstrapper = new AvailBootstrapper(args);
            // Subscribing before Run means exceptions thrown while bootstrapping also reach the
            // fatal handler.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        /// <summary>
        /// Upon startup, Avail will configure the inner bootstrapper and initialize any Application 
        ///   specific commands that will be needed.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // The property is set before Configure so that it is already in the log4net global
            // context when the configuration is loaded.
            log4net.GlobalContext.Properties["AVAILAPPDATA"] = AVAIL.Infrastructure.Utility.Environment.AvailAppData();
            XmlConfigurator.Configure();
            // Run comes after logging is configured, so bootstrapping messages go through the
            // loaded configuration.
            _bootstrapper.Run();
            LOG.Debug(string.Format("ServicePointManager.SecurityProtocol: {0}", ServicePointManager.SecurityProtocol));

            // this flows to FrameworkElement.LanguageProperty, which then flows to all bindings inside Application instance
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
                                                               new FrameworkPropertyMetadata(
                                                                   XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)
                                                                   )
                );

        }

        /// <summary>
        /// Graceful shutdown of Avail after publishing an Application exit event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            try
            {
                // Publishing before Shutdown lets subscribers react while the element service is
                // still running.
                EventAggregator.GetEvent<ApplicationExitingEvent>().Publish(new ApplicationExitingEventArgs());
                _bootstrapper.Shutdown();
            }
            catch
            {
                // prevent showing friendly exception messagae box
            }
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            var e = (Exception)args.ExceptionObject;
            LOG.Fatal("Fatal error during execution.", e);

            try
            {
                // The service can still be null if the crash happens before the bootstrapper's
                // ShowWindow has resolved it.
                if (_bootstrapper.AnalyticsService != null)
                {
                    var activity = new AvailEventActivity("Fatal", "Error", e.Message.ToString(), 1);
                    _bootstrapper.AnalyticsService.Track(activity);
                }
            }
            catch (Exception ex)
            {
                LOG.Error("Failed to send analytics event", ex);
            }

            MessageBox.Show(Current.MainWindow, UI.Properties.Resources.Label_error, UI.Properties.Resources.Label_fatal_error_has_occurred, MessageBoxButton.OK);
            // Frees the single-instance mutex if this process holds it, so a later launch is not
            // treated as a second instance.
            ApplicationRunningHelper.StopApplication();

            // Ends the process with exit code -1 instead of returning to the dispatcher.
            Environment.Exit(-1);
        }
    }
}
