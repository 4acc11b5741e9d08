// Stands in for the NuGet packages Microsoft.AppCenter, Microsoft.AppCenter.Crashes and
// Microsoft.AppCenter.Analytics (plus the namespace Microsoft.AppCenter.Ingestion.Models, which the
// app imports). No analytics or crash service is rebuilt: whatever the app reports is written to the
// app's log as a single line through System.Diagnostics.Trace, so it never lands on the console
// screen. The install id is real: one id per installation, kept in a file in the app's data folder.
using System.Diagnostics;
using Microsoft.Maui.Storage;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private const string InstallIdFileName = "appcenter-install-id";
        private static readonly object InstallIdLock = new();
        private static Guid? _installId;

        /// <summary>Only records which services the app asked for; the app secret is not logged.</summary>
        public static void Start(string appSecret, params Type[] services)
        {
            var names = services == null ? "" : string.Join(", ", services.Select(s => s?.Name));
            AppCenterLog.Write("AppCenter", $"Start ({names})");
        }

        /// <summary>
        /// The id of this installation: made once, kept in a file in FileSystem.AppDataDirectory and
        /// read back on later starts. If the file cannot be written the id still holds for this run.
        /// </summary>
        public static Task<Guid?> GetInstallIdAsync()
        {
            lock (InstallIdLock)
            {
                if (_installId == null)
                {
                    _installId = ReadOrCreateInstallId();
                }
                return Task.FromResult(_installId);
            }
        }

        private static Guid ReadOrCreateInstallId()
        {
            string path = null;
            try
            {
                path = Path.Combine(FileSystem.AppDataDirectory, InstallIdFileName);
                if (File.Exists(path) && Guid.TryParse(File.ReadAllText(path).Trim(), out var stored) && stored != Guid.Empty)
                {
                    return stored;
                }
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                AppCenterLog.Write("AppCenter", $"Cannot read the install id from {path}: {ex.Message}");
            }

            var id = Guid.NewGuid();
            try
            {
                path ??= Path.Combine(FileSystem.AppDataDirectory, InstallIdFileName);
                Directory.CreateDirectory(Path.GetDirectoryName(path)!);
                var temp = path + ".tmp";
                File.WriteAllText(temp, id.ToString("D"));
                File.Move(temp, path, overwrite: true);
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                AppCenterLog.Write("AppCenter", $"Cannot keep the install id in {path}: {ex.Message}");
            }
            return id;
        }
    }

    public static class AppCenterLog
    {
        public static void Info(string tag, string message) => Write(tag, message);

        /// <summary>One line per entry: newlines in the message are folded so the log stays line-based.</summary>
        internal static void Write(string tag, string message, IDictionary<string, string> properties = null)
        {
            var line = $"[{DateTimeOffset.Now:yyyy-MM-dd HH:mm:ss.fff zzz}] {tag}: {message}";
            if (properties != null && properties.Count > 0)
            {
                line += " {" + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}")) + "}";
            }
            Trace.WriteLine(line.ReplaceLineEndings(" | "));
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        /// <summary>Writes the error (type, message, stack trace, inner errors) and its properties to the log.</summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            AppCenterLog.Write("Crashes", exception?.ToString() ?? "(no exception)", properties);
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        /// <summary>Writes the event name and its properties to the log.</summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            AppCenterLog.Write("Analytics", name, properties);
        }
    }
}

namespace Microsoft.AppCenter.Ingestion.Models
{
    internal static class NamespaceMarker { }
}
