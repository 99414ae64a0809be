// Stand-in for Xamarin.Essentials (the served package is only a reference build whose every call
// throws here): the app's data folder and its preferences, kept as JSON in the phone's folder.
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        /// <summary>The phone's app-data folder (set through PhoneHooks.DataDirectory); created on first use.</summary>
        public static string AppDataDirectory => Directory.CreateDirectory(PhoneHooks.DataDirectory).FullName;
    }

    /// <summary>Key/value settings kept in preferences.json in the app-data folder.</summary>
    public static class Preferences
    {
        private static readonly object Gate = new object();

        private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        private static JsonObject Load() =>
            File.Exists(FilePath) ? JsonNode.Parse(File.ReadAllText(FilePath)) as JsonObject ?? new JsonObject() : new JsonObject();

        private static void Save(JsonObject values) =>
            File.WriteAllText(FilePath, values.ToJsonString(new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));

        private static T Read<T>(string key, T defaultValue)
        {
            lock (Gate)
            {
                if (!Load().TryGetPropertyValue(key, out var node)) return defaultValue;
                // Set with a null string stores a JSON null under the key here, so ContainsKey
                // stays true and Get returns null rather than defaultValue; Xamarin.Essentials
                // instead removes the key, so Get gives the default back.
                if (node == null) return default;
                return node is JsonValue value && value.TryGetValue(out T result) ? result : defaultValue;
            }
        }

        private static void Write(string key, JsonNode value)
        {
            lock (Gate)
            {
                var values = Load();
                values[key] = value;
                Save(values);
            }
        }

        public static bool ContainsKey(string key) { lock (Gate) return Load().ContainsKey(key); }

        public static string Get(string key, string defaultValue) => Read(key, defaultValue);

        public static int Get(string key, int defaultValue) => Read(key, defaultValue);

        public static void Set(string key, string value) => Write(key, value);

        public static void Set(string key, int value) => Write(key, value);

        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue);

        public static void Set(string key, bool value) => Write(key, value);

        public static void Remove(string key)
        {
            lock (Gate)
            {
                var values = Load();
                if (values.Remove(key)) Save(values);
            }
        }

        public static void Clear() { lock (Gate) Save(new JsonObject()); }
    }
}
