// Stand-in for UnityEngine.PlayerPrefs: strings and ints kept in PlayerPrefs.json under EngineHost.DataPath,
// written on every change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> cache;

        static string FilePath => Path.Combine(EngineHost.DataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (cache == null)
                {
                    cache = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                        foreach (var p in JsonDocument.Parse(File.ReadAllText(FilePath)).RootElement.EnumerateObject())
                            cache[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : p.Value.GetString();
                }
                return cache;
            }
        }

        /// <summary>
        /// Called after every change, so each write reaches disk at once; Unity keeps changes in
        /// memory until PlayerPrefs.Save or application quit.
        /// </summary>
        static void Write()
        {
            Directory.CreateDirectory(EngineHost.DataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
        }

        public static void SetString(string key, string value) { Prefs[key] = value ?? ""; Write(); }
        public static void SetInt(string key, int value) { Prefs[key] = value; Write(); }
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) { if (Prefs.Remove(key)) Write(); }
        public static void DeleteAll() { Prefs.Clear(); Write(); }
    }
}
