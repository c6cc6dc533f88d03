// Stand-in for Xamarin.Essentials: Preferences, kept in preferences.json in the data folder so values survive a restart
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object Gate = new object();
        static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        static Dictionary<string, string> Load() =>
            File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

        static void Save(Dictionary<string, string> values) => File.WriteAllText(FilePath, JsonSerializer.Serialize(values));

        static T Read<T>(string key, T defaultValue, Func<string, T> parse)
        {
            lock (Gate) return Load().TryGetValue(key, out var text) ? parse(text) : defaultValue;
        }

        static void Write(string key, string text)
        {
            lock (Gate)
            {
                var values = Load();
                if (text == null) values.Remove(key); else values[key] = text;
                Save(values);
            }
        }

        public static bool ContainsKey(string key) { lock (Gate) return Load().ContainsKey(key); }

        public static void Remove(string key) => Write(key, null);

        public static void Clear() { lock (Gate) Save(new Dictionary<string, string>()); }

        /// <summary>
        /// Only string and bool overloads exist here; Essentials also offers int, long, double,
        /// float and DateTime ones, plus sharedName variants.
        /// </summary>
        public static string Get(string key, string defaultValue) => Read(key, defaultValue, s => s);
        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue, bool.Parse);

        /// <summary>As on Android, setting null removes the key.</summary>
        public static void Set(string key, string value) => Write(key, value);
        public static void Set(string key, bool value) => Write(key, value.ToString());
    }
}
