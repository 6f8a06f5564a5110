// Part of the engine stand-in: PlayerPrefs, kept in <persistentDataPath>/Unity/PlayerPrefs.json.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Keeps preferences in a JSON file under persistentDataPath. Unlike Unity, which writes to
    /// disk only on Save or when the application quits, this stub rewrites the whole file after
    /// every Set, DeleteKey and DeleteAll call.
    /// </summary>
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store s_Store;
        private static string s_File;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "Unity", "PlayerPrefs.json"); } }

        // Read on first use, and again whenever persistentDataPath points elsewhere.
        private static Store Data
        {
            get
            {
                string file = FilePath;
                if (s_Store == null || file != s_File)
                {
                    s_File = file;
                    s_Store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) ?? new Store() : new Store();
                }
                return s_Store;
            }
        }

        internal static void Forget() { s_Store = null; }

        public static void Save()
        {
            Store data = Data;
            Directory.CreateDirectory(Path.GetDirectoryName(s_File));
            File.WriteAllText(s_File, JsonSerializer.Serialize(data));
        }

        private static Store Change(string key)
        {
            Store data = Data;
            data.ints.Remove(key);
            data.floats.Remove(key);
            data.strings.Remove(key);
            return data;
        }

        public static void SetInt(string key, int value)
        {
            Change(key).ints[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            Change(key).floats[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Change(key).strings[key] = value;
            Save();
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Data.ints.TryGetValue(key, out int value) ? value : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Data.floats.TryGetValue(key, out float value) ? value : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Data.strings.TryGetValue(key, out string value) ? value : defaultValue; }

        public static bool HasKey(string key)
        {
            Store data = Data;
            return data.ints.ContainsKey(key) || data.floats.ContainsKey(key) || data.strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Change(key);
            Save();
        }

        public static void DeleteAll()
        {
            s_Store = new Store();
            s_File = FilePath;
            Save();
        }
    }
}
