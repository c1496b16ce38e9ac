// Stand-in for UnityEngine.PlayerPrefs: typed keys in <persistentDataPath>/playerprefs.json, written on every change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_data;
        static string s_file;

        static Dictionary<string, object> Data
        {
            get
            {
                var f = Path.Combine(Application.persistentDataPath, "playerprefs.json");
                if (s_data != null && f == s_file) return s_data;
                s_file = f;
                s_data = new Dictionary<string, object>();
                if (File.Exists(f))
                    foreach (var p in JObject.Parse(File.ReadAllText(f)).Properties())
                        s_data[p.Name] = p.Value.Type == JTokenType.Integer ? (int)p.Value : p.Value.Type == JTokenType.Float ? (float)p.Value : (object)(string)p.Value;
                return s_data;
            }
        }

        /// <summary>
        /// Unlike Unity, which keeps changes in memory until Save or a normal quit, every Set here
        /// rewrites the whole file at once.
        /// </summary>
        static void Put(string key, object value) { Data[key] = value; Save(); }
        public static void SetInt(string key, int value) => Put(key, value);
        public static void SetFloat(string key, float value) => Put(key, value);
        public static void SetString(string key, string value) => Put(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }
        public static void Save()
        {
            var d = Data;
            File.WriteAllText(s_file, JsonConvert.SerializeObject(d, Formatting.Indented));
        }

        internal static void Reset() => s_data = null;
    }
}
