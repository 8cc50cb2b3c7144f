/*
 * Stand-in for the Plugin.Settings package (Xam.Plugins.Settings): string and date values kept in
 * a file of the app's private folder, so that they last from one start to the next.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Offers only the string and DateTime overloads of the package's ISettings, with no Remove,
    /// Clear or Contains. Every fileName argument is ignored, so all keys share one settings.txt;
    /// the package on Android keeps each fileName in its own preferences file.
    /// </summary>
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null);
        bool AddOrUpdateValue(string key, string value, string fileName = null);
        bool AddOrUpdateValue(string key, DateTime value, string fileName = null);
    }
}

namespace Plugin.Settings
{
    using Plugin.Settings.Abstractions;

    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();

        class FileSettings : ISettings
        {
            readonly object locker = new object();

            static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "settings.txt");

            Dictionary<string, string> Read()
            {
                if (!File.Exists(FilePath))
                    return new Dictionary<string, string>();
                return File.ReadAllLines(FilePath).Select(l => l.Split('=', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
            }

            bool Write(string key, string value)
            {
                lock (locker)
                {
                    var values = Read();
                    values[key] = value;
                    File.WriteAllLines(FilePath, values.Select(p => p.Key + "=" + p.Value));
                    return true;
                }
            }

            public string GetValueOrDefault(string key, string defaultValue, string fileName = null)
            {
                lock (locker)
                    return Read().TryGetValue(key, out var value) ? value : defaultValue;
            }

            public DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null)
            {
                var value = GetValueOrDefault(key, (string)null);
                return value == null ? defaultValue : DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }

            public bool AddOrUpdateValue(string key, string value, string fileName = null) => Write(key, value);

            public bool AddOrUpdateValue(string key, DateTime value, string fileName = null) => Write(key, value.ToString("o", CultureInfo.InvariantCulture));
        }
    }
}
