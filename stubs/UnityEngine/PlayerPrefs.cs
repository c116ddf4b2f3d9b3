// Stand-in for UnityEngine.PlayerPrefs (Unity engine): key/value store kept in a JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{

    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_values;
        static string s_file;

        static Dictionary<string, object> Values
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_values != null && s_file == file) return s_values;
                s_file = file;
                s_values = new Dictionary<string, object>();
                if (File.Exists(file))
                    foreach (var p in JObject.Parse(File.ReadAllText(file)).Properties())
                    {
                        var v = (JObject)p.Value;
                        string t = (string)v["t"];
                        s_values[p.Name] = t == "i" ? (object)(int)v["v"] : t == "f" ? (object)(float)v["v"] : (string)v["v"];
                    }
                return s_values;
            }
        }

        static void Write()
        {
            var o = new JObject();
            foreach (var kv in s_values)
                o[kv.Key] = new JObject { ["t"] = kv.Value is int ? "i" : kv.Value is float ? "f" : "s", ["v"] = JToken.FromObject(kv.Value) };
            File.WriteAllText(s_file, o.ToString(Formatting.Indented));
        }
        /// <summary>
        /// Every set writes the whole file to disk at once, whereas Unity keeps changes in memory
        /// until Save is called or the application quits.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Write(); }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Write(); }
        public static void Save() { Values.GetHashCode(); Write(); }

        internal static void ResetCache() { s_values = null; s_file = null; }
    }
}
