// Stand-in for UnityEngine.PlayerPrefs (Unity engine): the keys live in
// <persistentDataPath>/PlayerPrefs.json, written on every change and read again when the path
// changes.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        class Prefs
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Prefs _prefs;
        static string _loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        /// <summary>
        /// The file is read again whenever persistentDataPath differs from the path last read, so
        /// each path keeps its own keys.
        /// </summary>
        static Prefs Current
        {
            get
            {
                if (_prefs == null || _loadedFrom != FilePath)
                {
                    _loadedFrom = FilePath;
                    _prefs = File.Exists(_loadedFrom) ? JsonSerializer.Deserialize<Prefs>(File.ReadAllText(_loadedFrom)) : new Prefs();
                }
                return _prefs;
            }
        }

        static void Write()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Current));
        }

        /// <summary>Forgets what was read, so the next call reads the file again (EngineLoop.Reset).</summary>
        internal static void Forget()
        {
            _prefs = null;
        }

        public static bool HasKey(string key)
        {
            return Current.ints.ContainsKey(key) || Current.strings.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return Current.ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return Current.strings.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>
        /// Every change rewrites the JSON file at once, whereas Unity keeps changes in memory until
        /// PlayerPrefs.Save or the application quits.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Current.strings.Remove(key);
            Current.ints[key] = value;
            Write();
        }

        public static void SetString(string key, string value)
        {
            Current.ints.Remove(key);
            Current.strings[key] = value;
            Write();
        }

        public static void DeleteKey(string key)
        {
            Current.ints.Remove(key);
            Current.strings.Remove(key);
            Write();
        }

        public static void DeleteAll()
        {
            Current.ints.Clear();
            Current.strings.Clear();
            Write();
        }
    }
}
