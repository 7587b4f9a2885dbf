// Stand-in for Plugin.Settings (not served here): app settings kept in a JSON file of the app's data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null);
        int GetValueOrDefault(string key, int defaultValue, string fileName = null);
        bool AddOrUpdateValue(string key, DateTime value, string fileName = null);
        bool AddOrUpdateValue(string key, int value, string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }

    // Every call reads or rewrites the file, so the values survive restarts and a test can
    // point ELLALIA_DATA_DIR at a fresh folder at any time.
    internal sealed class FileSettings : ISettings
    {
        private readonly object _lock = new object();

        private static string FilePath(string fileName)
        {
            var dir = Environment.GetEnvironmentVariable("ELLALIA_DATA_DIR");
            if (string.IsNullOrEmpty(dir))
                dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ellalia");
            return Path.Combine(dir, (fileName ?? "settings") + ".json");
        }

        private static Dictionary<string, string> Load(string path) =>
            File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                : new Dictionary<string, string>();

        private string Get(string key, string fileName)
        {
            lock (_lock)
                return Load(FilePath(fileName)).TryGetValue(key, out var value) ? value : null;
        }

        private bool Set(string key, string value, string fileName)
        {
            lock (_lock)
            {
                var path = FilePath(fileName);
                var values = Load(path);
                values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonSerializer.Serialize(values));
                return true;
            }
        }

        // DateTime is kept as UTC ticks, as the real plugin does, and read back with Kind Utc.
        public DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null) =>
            Get(key, fileName) is string s ? new DateTime(long.Parse(s, CultureInfo.InvariantCulture), DateTimeKind.Utc) : defaultValue;

        public int GetValueOrDefault(string key, int defaultValue, string fileName = null) =>
            Get(key, fileName) is string s ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;

        public bool AddOrUpdateValue(string key, DateTime value, string fileName = null) =>
            Set(key, value.ToUniversalTime().Ticks.ToString(CultureInfo.InvariantCulture), fileName);

        public bool AddOrUpdateValue(string key, int value, string fileName = null) =>
            Set(key, value.ToString(CultureInfo.InvariantCulture), fileName);
    }
}
