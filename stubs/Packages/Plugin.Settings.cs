// Stands in for the NuGet package Xam.Plugins.Settings (namespaces Plugin.Settings and
// Plugin.Settings.Abstractions): a real key/value store for strings and booleans, kept as a JSON
// file in the app's data folder (FileSystem.AppDataDirectory) so settings survive a restart.
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Maui.Storage;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        /// <summary>The stored string, or <paramref name="defaultValue"/> when the key holds no string.</summary>
        string GetValueOrDefault(string key, string defaultValue);

        /// <summary>The stored boolean, or <paramref name="defaultValue"/> when the key holds no boolean.</summary>
        bool GetValueOrDefault(string key, bool defaultValue);

        /// <summary>Stores the string (null removes the key); true when the stored value changed.</summary>
        bool AddOrUpdateValue(string key, string value);

        /// <summary>Stores the boolean; true when the stored value changed.</summary>
        bool AddOrUpdateValue(string key, bool value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        private static readonly Lazy<ISettings> Instance =
            new(() => new JsonFileSettings(() => Path.Combine(FileSystem.AppDataDirectory, JsonFileSettings.FileName)));

        public static ISettings Current => Instance.Value;
    }

    /// <summary>
    /// All values live in one JSON object; the file is read on first use and rewritten (through a
    /// temporary file, then a move) on every change. One lock guards both the values and the file.
    /// </summary>
    internal sealed class JsonFileSettings : ISettings
    {
        internal const string FileName = "settings.json";

        private readonly object _lock = new();
        private readonly Func<string> _pathProvider;
        private string _path;
        private JsonObject _values;

        internal JsonFileSettings(Func<string> pathProvider)
        {
            _pathProvider = pathProvider;
        }

        public string GetValueOrDefault(string key, string defaultValue)
        {
            ArgumentNullException.ThrowIfNull(key);
            lock (_lock)
            {
                return Values[key] is JsonValue v && v.TryGetValue(out string s) ? s : defaultValue;
            }
        }

        public bool GetValueOrDefault(string key, bool defaultValue)
        {
            ArgumentNullException.ThrowIfNull(key);
            lock (_lock)
            {
                return Values[key] is JsonValue v && v.TryGetValue(out bool b) ? b : defaultValue;
            }
        }

        public bool AddOrUpdateValue(string key, string value)
        {
            ArgumentNullException.ThrowIfNull(key);
            lock (_lock)
            {
                var values = Values;
                if (value == null)
                {
                    if (!values.Remove(key)) return false;
                }
                else
                {
                    if (values[key] is JsonValue v && v.TryGetValue(out string old) && old == value) return false;
                    values[key] = value;
                }
                Save();
                return true;
            }
        }

        public bool AddOrUpdateValue(string key, bool value)
        {
            ArgumentNullException.ThrowIfNull(key);
            lock (_lock)
            {
                var values = Values;
                if (values[key] is JsonValue v && v.TryGetValue(out bool old) && old == value) return false;
                values[key] = value;
                Save();
                return true;
            }
        }

        // Callers hold _lock.
        private JsonObject Values => _values ??= Load();

        private string FilePath => _path ??= _pathProvider();

        private JsonObject Load()
        {
            if (!File.Exists(FilePath)) return new JsonObject();
            try
            {
                return JsonNode.Parse(File.ReadAllText(FilePath)) as JsonObject ?? new JsonObject();
            }
            catch (JsonException)
            {
                // A damaged file is kept aside rather than lost, and the app starts from no settings.
                File.Move(FilePath, FilePath + ".damaged", overwrite: true);
                return new JsonObject();
            }
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
            var temp = FilePath + ".tmp";
            File.WriteAllText(temp, _values.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
            File.Move(temp, FilePath, overwrite: true);
        }
    }
}
