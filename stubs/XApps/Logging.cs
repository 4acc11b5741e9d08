// A stand-in for the app maker's framework (dalvetec.shared.xapps / mikonboard.shared.xapps), written from
// its callers in src/ZenbeFen: the logger contract the app implements over NLog, and the static
// logging entry points the app calls.
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace dalvetec.shared.xapps
{
    public interface ILogger
    {
        void Verbose(string text);
        void Debug(string text);
        void Info(string text);
        void Error(string text);
    }

    /// <summary>Routes every level to one method a concrete logger writes.</summary>
    public abstract class LoggerBase : ILogger
    {
        public enum LogLevel
        {
            Verbose,
            Debug,
            Info,
            Warning,
            Error,
            Critical
        }

        protected abstract void WriteLog(LogLevel logLevel, string text, params object[] args);

        public void Verbose(string text) => WriteLog(LogLevel.Verbose, text);
        public void Debug(string text) => WriteLog(LogLevel.Debug, text);
        public void Info(string text) => WriteLog(LogLevel.Info, text);
        public void Error(string text) => WriteLog(LogLevel.Error, text);
    }

    /// <summary>Used until the app registers its own <see cref="ILogger"/>.</summary>
    internal sealed class TraceLogger : LoggerBase
    {
        public static readonly TraceLogger Instance = new TraceLogger();

        protected override void WriteLog(LogLevel logLevel, string text, params object[] args)
            => Trace.WriteLine($"{DateTimeOffset.Now:O} [{logLevel}] {(args.Length == 0 ? text : string.Format(text, args))}");
    }
}

namespace mikonboard.shared.xapps
{
    /// <summary>The default log: whatever logger the service locator holds.</summary>
    public sealed class Log
    {
        public static Log Default { get; } = new Log();

        private Log()
        {
        }

        public void LogVerbose(string text) => XAppsServiceLocator.Log.Verbose(text);
        public void LogDebug(string text) => XAppsServiceLocator.Log.Debug(text);
        public void LogInfo(string text) => XAppsServiceLocator.Log.Info(text);
    }
}

namespace mikonboard.shared.xapps.support
{
    /// <summary>Debug tracing of method flow, named by the calling file and member.</summary>
    public static class XAppsLog
    {
        public static void DebugMethodEnter([CallerMemberName] string member = null, [CallerFilePath] string file = null)
            => XAppsServiceLocator.Log.Debug($"{Where(file, member)} enter");

        public static void DebugMethodExit([CallerMemberName] string member = null, [CallerFilePath] string file = null)
            => XAppsServiceLocator.Log.Debug($"{Where(file, member)} exit");

        public static void DebugStep(string step, [CallerMemberName] string member = null, [CallerFilePath] string file = null)
            => XAppsServiceLocator.Log.Debug($"{Where(file, member)}: {step}");

        private static string Where(string file, string member)
            => $"{Path.GetFileNameWithoutExtension(file?.Replace('\\', '/').Split('/').Last())}.{member}";
    }
}
