// Stand-in for Xamarin.Essentials' Preferences, whose served netstandard build throws on this
// platform: the values are kept in a JSON file, so that they survive a restart. The file is
// CALNORO_PREFERENCES where that is set, else calnoro-preferences.json in the user's folder.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static string FilePath => Environment.GetEnvironmentVariable("CALNORO_PREFERENCES")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "calnoro-preferences.json");

        public static string Get(string key, string defaultValue) => Load().TryGetValue(key, out var value) ? (string)value : defaultValue;

        public static bool Get(string key, bool defaultValue) => Load().TryGetValue(key, out var value) ? (bool)value : defaultValue;

        // As on the phone, setting null removes the key.
        public static void Set(string key, string value) => Store(key, value);

        public static void Set(string key, bool value) => Store(key, value);

        public static void Clear() => File.Delete(FilePath);

        static Dictionary<string, object> Load() => File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
            : new Dictionary<string, object>();

        static void Store(string key, object value)
        {
            var values = Load();
            if (value == null)
                values.Remove(key);
            else
                values[key] = value;
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
        }
    }
}
