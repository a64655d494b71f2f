// Plain stand-in for the Common.Logging adapter that hands log calls to log4net; no package of it
// is served. log4net is configured by the program itself (App.OnStartup, Logger.Setup), so the
// adapter takes no settings of its own.
using System;
using Common.Logging;
using Common.Logging.Factory;
using log4net.Core;

namespace Common.Logging.Log4Net
{
    /// <summary>
    /// Gives each Common.Logging logger the log4net logger of the same name.
    /// </summary>
    public class Log4NetLoggerFactoryAdapter : AbstractCachingLoggerFactoryAdapter
    {
        public Log4NetLoggerFactoryAdapter()
        {
        }

        /// <summary>
        /// The form a configuration section creates the adapter with.
        /// </summary>
        public Log4NetLoggerFactoryAdapter(Configuration.NameValueCollection properties)
        {
        }

        protected override ILog CreateLogger(string name)
        {
            return new Log4NetLogger(log4net.LogManager.GetLogger(name).Logger);
        }

        private class Log4NetLogger : AbstractLogger
        {
            private readonly ILogger _logger;

            public Log4NetLogger(ILogger logger)
            {
                _logger = logger;
            }

            public override bool IsTraceEnabled => _logger.IsEnabledFor(Level.Trace);

            public override bool IsDebugEnabled => _logger.IsEnabledFor(Level.Debug);

            public override bool IsInfoEnabled => _logger.IsEnabledFor(Level.Info);

            public override bool IsWarnEnabled => _logger.IsEnabledFor(Level.Warn);

            public override bool IsErrorEnabled => _logger.IsEnabledFor(Level.Error);

            public override bool IsFatalEnabled => _logger.IsEnabledFor(Level.Fatal);

            protected override void WriteInternal(LogLevel level, object message, Exception exception)
            {
                _logger.Log(typeof(Log4NetLogger), ToLevel(level), message, exception);
            }

            private static Level ToLevel(LogLevel level)
            {
                switch (level)
                {
                    case LogLevel.Trace: return Level.Trace;
                    case LogLevel.Debug: return Level.Debug;
                    case LogLevel.Info: return Level.Info;
                    case LogLevel.Warn: return Level.Warn;
                    case LogLevel.Error: return Level.Error;
                    default: return Level.Fatal;
                }
            }
        }
    }
}
