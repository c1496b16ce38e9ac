// Stand-in for UnityEngine's RemoteSettings: values read from <Resources.Root>/RemoteSettings.json; ForceUpdate re-reads and raises Updated.
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        public static event UpdatedEventHandler Updated;

        private static JObject s_values;
        private static string s_path;

        private static JToken Get(string key)
        {
            string path = Path.Combine(Resources.Root, "RemoteSettings.json");
            if (s_values == null || path != s_path)
            {
                s_path = path;
                s_values = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
            }
            return s_values[key];
        }

        public static int GetInt(string key, int defaultValue = 0) { JToken t = Get(key); return t != null ? t.Value<int>() : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { JToken t = Get(key); return t != null ? t.Value<float>() : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { JToken t = Get(key); return t != null ? t.Value<string>() : defaultValue; }
        public static bool GetBool(string key, bool defaultValue = false) { JToken t = Get(key); return t != null ? t.Value<bool>() : defaultValue; }

        // Unity raises Updated when fresh values arrive; here the host calls this to play that fetch.
        public static void ForceUpdate()
        {
            s_values = null;
            // Updated is raised at once, before anything is re-read; values load lazily on the
            // next Get. Unity raises it only after its asynchronous server fetch completes.
            Updated?.Invoke();
        }
    }
}
