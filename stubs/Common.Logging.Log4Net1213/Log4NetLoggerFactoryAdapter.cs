// Stand-in for the Common.Logging.Log4Net1213 package, which no registry here serves: a
// Common.Logging factory adapter that configures log4net from the program's config file (its
// log4net section) and hands every log call on to log4net.
using System;
using Common.Logging.Factory;
using log4net.Core;

namespace Common.Logging.Log4Net1213 {
    public class Log4NetLoggerFactoryAdapter : AbstractCachingLoggerFactoryAdapter {
        public Log4NetLoggerFactoryAdapter() {
            log4net.Config.XmlConfigurator.Configure();
        }

        protected override ILog CreateLogger(string name) {
            return new Log4NetLogger(log4net.LogManager.GetLogger(name).Logger);
        }
    }

    public class Log4NetLogger : AbstractLogger {
        private readonly ILogger logger;

        public Log4NetLogger(ILogger logger) {
            this.logger = logger;
        }

        /// <summary>
        /// AbstractLogger is the boundary of the call stack, so log4net finds the caller's class
        /// and line for %L and %logger's location.
        /// </summary>
        protected override void WriteInternal(LogLevel level, object message, Exception exception) {
            logger.Log(typeof(AbstractLogger), GetLevel(level), message, exception);
        }

        private static Level GetLevel(LogLevel level) {
            switch(level) {
                case LogLevel.Trace: return Level.Trace;
                case LogLevel.Debug: return Level.Debug;
                case LogLevel.Info: return Level.Info;
                case LogLevel.Warn: return Level.Warn;
                case LogLevel.Error: return Level.Error;
                case LogLevel.Fatal: return Level.Fatal;
                default: return Level.Off;
            }
        }

        public override bool IsTraceEnabled { get { return logger.IsEnabledFor(Level.Trace); } }
        public override bool IsDebugEnabled { get { return logger.IsEnabledFor(Level.Debug); } }
        public override bool IsInfoEnabled { get { return logger.IsEnabledFor(Level.Info); } }
        public override bool IsWarnEnabled { get { return logger.IsEnabledFor(Level.Warn); } }
        public override bool IsErrorEnabled { get { return logger.IsEnabledFor(Level.Error); } }
        public override bool IsFatalEnabled { get { return logger.IsEnabledFor(Level.Fatal); } }
    }
}
