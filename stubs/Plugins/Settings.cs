// Stand-in for Xam.Plugins.Settings (Plugin.Settings, not served here): CrossSettings.Current keeps string
// and int values in a file in the user's profile (~/.bridara/settings.txt, one escaped key=value a line),
// so saved values survive a restart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        int GetValueOrDefault(string key, int defaultValue);
        void AddOrUpdateValue(string key, string value);
        void AddOrUpdateValue(string key, int value);
        void Remove(string key);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }

    public class FileSettings : ISettings
    {
        readonly object _lock = new object();

        static string FilePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.UserProfile, Environment.SpecialFolderOption.DoNotVerify), ".bridara", "settings.txt");

        public string GetValueOrDefault(string key, string defaultValue)
        {
            lock (_lock)
                return Read().TryGetValue(key, out var value) ? value : defaultValue;
        }

        /// <summary>
        /// Ints are kept as invariant-culture text in the same map as strings, so
        /// AddOrUpdateValue(k, 7) then GetValueOrDefault(k, "") gives "7", and a stored "42" reads
        /// back as 42 here; on Android the plugin keeps ints and strings as separate preference
        /// types.
        /// </summary>
        public int GetValueOrDefault(string key, int defaultValue)
        {
            lock (_lock)
                return Read().TryGetValue(key, out var value)
                    && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number)
                    ? number : defaultValue;
        }

        public void AddOrUpdateValue(string key, string value)
        {
            lock (_lock)
            {
                var values = Read();
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;
                Write(values);
            }
        }

        public void AddOrUpdateValue(string key, int value)
        {
            AddOrUpdateValue(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public void Remove(string key)
        {
            lock (_lock)
            {
                var values = Read();
                if (values.Remove(key))
                    Write(values);
            }
        }

        static Dictionary<string, string> Read()
        {
            var values = new Dictionary<string, string>();
            if (!File.Exists(FilePath))
                return values;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                var split = line.IndexOf('=');
                if (split > 0)
                    values[Uri.UnescapeDataString(line.Substring(0, split))] = Uri.UnescapeDataString(line.Substring(split + 1));
            }
            return values;
        }

        static void Write(Dictionary<string, string> values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, values.Select(pair => Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value)));
        }
    }
}
