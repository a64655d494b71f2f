using System;
using System.IO;
using AVAIL.UI.Core;
using Xunit;

namespace Avail.Tests.UICore
{
    /// <summary>
    /// The plug-in sets up its log file with Logger.Setup, and the desktop pushes a new level
    /// through Logger.ChangeLogLevel. Runs in its own domain: the logging set-up is process-wide.
    /// </summary>
    public class LoggerTests
    {
        [Fact]
        public void CommonLoggingReachesTheLogFileAtTheLevelSet()
        {
            var domain = ConfiguredDomain.Create("logger");
            try
            {
                var marker = Guid.NewGuid().ToString();
                var log = domain.CreateInstance<LogWriter>().Write(marker);

                Assert.Contains("INFO  logger.test - info " + marker, log);
                Assert.DoesNotContain("debug before " + marker, log);
                Assert.Contains("DEBUG logger.test - debug after " + marker, log);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        public class LogWriter : MarshalByRefObject
        {
            public string Write(string marker)
            {
                new Logger().Setup("INFO");
                var log = Common.Logging.LogManager.GetLogger("logger.test");
                log.Info("info " + marker);
                log.Debug("debug before " + marker);
                Logger.ChangeLogLevel("DEBUG");
                log.Debug("debug after " + marker);
                log4net.LogManager.Shutdown();
                return File.ReadAllText(Logger.LogFilePath);
            }
        }
    }
}
