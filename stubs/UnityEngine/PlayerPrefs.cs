// Stands in for Unity's UnityEngine.PlayerPrefs: kept in PlayerPrefs.json under persistentDataPath,
// written on each set.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // Each value with its kind: "i" int, "f" float, "s" string.
        static Dictionary<string, KeyValuePair<string, string>> s_Values;
        static string s_Path;

        static Dictionary<string, KeyValuePair<string, string>> Values
        {
            get
            {
                // Unity keeps prefs in a store that depends on the platform, such as the registry
                // on Windows or a plist on macOS, not in a JSON file. This stub reloads the file
                // whenever persistentDataPath changes.
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_Values == null || s_Path != path)
                {
                    s_Path = path;
                    s_Values = new Dictionary<string, KeyValuePair<string, string>>();
                    if (File.Exists(path))
                    {
                        var stored = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(path));
                        foreach (var e in stored)
                            s_Values[e.Key] = new KeyValuePair<string, string>(e.Value[0], e.Value[1]);
                    }
                }
                return s_Values;
            }
        }

        static void Set(string key, string kind, string value)
        {
            Values[key] = new KeyValuePair<string, string>(kind, value);
            var stored = new Dictionary<string, string[]>();
            foreach (var e in s_Values)
                stored[e.Key] = new[] { e.Value.Key, e.Value.Value };
            Directory.CreateDirectory(Path.GetDirectoryName(s_Path));
            // Unity writes changes to disk only on PlayerPrefs.Save or on quit, but this stub
            // rewrites the whole file on every set.
            File.WriteAllText(s_Path, JsonSerializer.Serialize(stored));
        }

        static string Get(string key, string kind)
        {
            KeyValuePair<string, string> v;
            return Values.TryGetValue(key, out v) && v.Key == kind ? v.Value : null;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, "i", value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, "f", value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        }

        public static void SetString(string key, string value)
        {
            Set(key, "s", value);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string v = Get(key, "i");
            return v == null ? defaultValue : int.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string v = Get(key, "f");
            return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, "s") ?? defaultValue;
        }

        internal static void Reset()
        {
            s_Values = null;
        }
    }
}
