/*
 * Routes app logging to NLog on Android. Creating NLogDroidManager replaces NLog's global
 * configuration with a new LoggingConfiguration, which holds no targets or rules of its own, and
 * that affects every NLog logger in the process. The manager hands out NLog loggers named after
 * the calling source file or after a given name. Each one is wrapped in DroidNLogLogger, which
 * turns the app's log levels into NLog calls.
 */
using dalvetec.shared.xapps;
using NLog;
using ILogger = dalvetec.shared.xapps.ILogger;

namespace Cenovka.Droid
{
    public class DroidNLogLogger : LoggerBase
    {
        private readonly Logger _log;

        public DroidNLogLogger(Logger log)
        {
            _log = log;
        }

        /// <summary>
        /// Verbose maps to NLog Trace and Critical maps to Fatal, while the other four levels keep
        /// their names. Any LogLevel value outside these six throws ArgumentOutOfRangeException.
        /// </summary>
        protected override void WriteLog(LogLevel logLevel, string text, params object[] args)
        {
            switch (logLevel)
            {
                case LogLevel.Verbose:
                    _log.Trace(text, args);
                    break;
                case LogLevel.Debug:
                    _log.Debug(text, args);
                    break;
                case LogLevel.Info:
                    _log.Info(text, args);
                    break;
                case LogLevel.Warning:
                    _log.Warn(text, args);
                    break;
                case LogLevel.Error:
                    _log.Error(text, args);
                    break;
                case LogLevel.Critical:
                    _log.Fatal(text, args);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(logLevel), logLevel, null);
            }
        }
    }

    public class NLogDroidManager : Cenovka.Utilities.ILogManager
    {
        public NLogDroidManager()
        {
            var config = new NLog.Config.LoggingConfiguration();
            LogManager.Configuration = config;
        }

        /// <summary>
        /// The compiler fills callerFilePath with the caller's full source path, and only the part
        /// after the last '/' names the logger, e.g. "/src/Pages/Menu.cs" becomes "Menu.cs".
        /// </summary>
        public ILogger GetLog([System.Runtime.CompilerServices.CallerFilePath] string callerFilePath = "")
        {
            var fileName = callerFilePath;
            if (fileName.Contains("/"))
            {
                fileName = fileName.Substring(fileName.LastIndexOf("/", StringComparison.CurrentCultureIgnoreCase) + 1);
            }

            var log = LogManager.GetLogger(fileName);
            return new DroidNLogLogger(log);
        }

        public ILogger GetLogByName(string name)
        {
            var log = LogManager.GetLogger(name);
            return new DroidNLogLogger(log);
        }
    }
}
