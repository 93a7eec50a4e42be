// Stand-in for Xam.Plugins.Settings 2.x (not served by any registry): CrossSettings.Current keeps
// the app's settings in a JSON file in the user's data folder, so they last from one start to the
// next as they do on a phone.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static Settings Current { get; } = new Settings();
    }

    public class Settings
    {
        private readonly object locker = new object();

        /// <summary>
        /// The settings file; VALUTE_SETTINGS_FILE moves it, as a test or a second phone needs.
        /// </summary>
        public static string FilePath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("VALUTE_SETTINGS_FILE");
                if (!string.IsNullOrEmpty(path))
                    return path;
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Valute", "settings.json");
            }
        }

        public T GetValueOrDefault<T>(string key, T defaultValue = default(T))
        {
            lock (locker)
            {
                string text;
                if (!Read().TryGetValue(key, out text))
                    return defaultValue;
                if (typeof(T) == typeof(DateTime))
                    return (T)(object)DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            }
        }

        public bool AddOrUpdateValue<T>(string key, T value)
        {
            lock (locker)
            {
                var values = Read();
                values[key] = value is DateTime ? ((DateTime)(object)value).ToString("o", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
                return true;
            }
        }

        private static Dictionary<string, string> Read()
        {
            if (!File.Exists(FilePath))
                return new Dictionary<string, string>();
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>();
        }
    }
}
