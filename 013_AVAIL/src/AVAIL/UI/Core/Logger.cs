using System.Diagnostics;
using System.IO;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace AVAIL.UI.Core
{
    /// <summary>
    /// Sets up log4net for the process: one rolling log file under the user's application data
    /// (Logs\&lt;process name&gt;.log), at the given level, and hands Common.Logging's loggers to it.
    /// </summary>
    public class Logger
    {
        private const string APPENDER_NAME = "AvailRollingFile";

        /// <summary>
        /// The file the appender writes to, once Setup has run.
        /// </summary>
        public static string LogFilePath { get; private set; }

        public void Setup(string level)
        {
            var hierarchy = (Hierarchy)LogManager.GetRepository();
            if (hierarchy.Root.GetAppender(APPENDER_NAME) == null)
            {
                var fileName = Process.GetCurrentProcess().ProcessName + ".log";
                LogFilePath = AVAIL.Infrastructure.Utility.Environment.AvailAppData("Logs", fileName);
                Directory.CreateDirectory(Path.GetDirectoryName(LogFilePath));

                var layout = new PatternLayout { ConversionPattern = "%date [%thread] %-5level %logger - %message%newline" };
                layout.ActivateOptions();

                var appender = new RollingFileAppender
                {
                    Name = APPENDER_NAME,
                    File = LogFilePath,
                    AppendToFile = true,
                    RollingStyle = RollingFileAppender.RollingMode.Size,
                    MaxSizeRollBackups = 5,
                    MaximumFileSize = "10MB",
                    StaticLogFileName = true,
                    LockingModel = new FileAppender.MinimalLock(),
                    Layout = layout,
                };
                appender.ActivateOptions();
                hierarchy.Root.AddAppender(appender);
            }

            ChangeLogLevel(level);
            hierarchy.Configured = true;
            Common.Logging.LogManager.Adapter = new Common.Logging.Log4Net.Log4NetLoggerFactoryAdapter();
        }

        /// <summary>
        /// An unknown level name falls back to INFO.
        /// </summary>
        public static void ChangeLogLevel(string level)
        {
            var hierarchy = (Hierarchy)LogManager.GetRepository();
            var newLevel = (string.IsNullOrEmpty(level) ? null : hierarchy.LevelMap[level]) ?? Level.Info;
            hierarchy.Root.Level = newLevel;
            hierarchy.Threshold = newLevel;
            hierarchy.RaiseConfigurationChanged(System.EventArgs.Empty);
        }
    }
}
