// Stand-in for UnityEngine.Resources: assets the host registers, else <Root>/<path>.json|.txt as TextAsset or ScriptableObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();

        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static void Register(string path, Object asset) => s_assets[path] = asset;

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            if (s_assets.TryGetValue(path, out var a) && type.IsInstanceOfType(a)) return a;
            var file = new[] { ".json", ".txt" }.Select(e => Path.Combine(Root, path + e)).FirstOrDefault(File.Exists);
            if (file == null) return null;
            var text = File.ReadAllText(file);
            Object o;
            // For a ScriptableObject type at a .json or .txt file Unity gives null; here the text
            // is read into a new instance.
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                o = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(text, o);
            }
            else if (type.IsAssignableFrom(typeof(TextAsset))) o = new TextAsset(text);
            else return null;
            o.name = Path.GetFileName(path);
            s_assets.TryAdd(path, o);
            return o;
        }

        internal static void Reset() => s_assets.Clear();
    }
}
