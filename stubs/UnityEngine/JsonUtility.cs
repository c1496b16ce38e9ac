// Stand-in for UnityEngine.JsonUtility on Newtonsoft.Json with Unity's rules: serialized fields only, no properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public static class JsonUtility
    {
        sealed class Resolver : DefaultContractResolver
        {
            protected override JsonContract CreateContract(Type t)
            {
                var c = !t.IsArray && Object.Custom(t) && typeof(IEnumerable).IsAssignableFrom(t) ? CreateObjectContract(t) : base.CreateContract(t);
                if (c is JsonObjectContract o && t.IsClass && !t.IsAbstract) { o.DefaultCreator = () => Object.New(t); o.DefaultCreatorNonPublic = false; }
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(t))
                {
                    c.OnSerializingCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    c.OnDeserializedCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return c;
            }
            protected override List<MemberInfo> GetSerializableMembers(Type t) => Object.Fields(t, false).Cast<MemberInfo>().ToList();
            protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization s)
            {
                var p = base.CreateProperty(m, s);
                p.Readable = p.Writable = true;
                var t = ((FieldInfo)m).FieldType;
                if (t == typeof(string) || t.IsArray || Object.Elem(t) != t || t.IsClass && !t.IsAbstract && t != m.DeclaringType) p.ValueProvider = new Defaulting(p.ValueProvider, t);
                return p;
            }
        }

        // Unity writes no nulls: a null string, array, list or serializable object is written empty.
        sealed class Defaulting : IValueProvider
        {
            readonly IValueProvider m_inner;
            readonly Type m_type;
            public Defaulting(IValueProvider inner, Type type) { m_inner = inner; m_type = type; }
            public void SetValue(object target, object value) => m_inner.SetValue(target, value);
            public object GetValue(object target) => m_inner.GetValue(target)
                ?? (m_type == typeof(string) ? "" : m_type.IsArray ? Array.CreateInstance(m_type.GetElementType(), 0) : Object.New(m_type));
        }

        static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
        {
            ContractResolver = new Resolver(), ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        /// <summary>
        /// An array or primitive is written as a JSON array or value here; Unity writes only the
        /// object's own public fields, so an array gives an empty object.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint = false) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_settings);
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        /// <summary>
        /// MonoBehaviour types are created like any other; Unity's FromJson throws for
        /// MonoBehaviour and ScriptableObject types and needs FromJsonOverwrite for them.
        /// </summary>
        public static object FromJson(string json, Type type) => JsonConvert.DeserializeObject(json, type, s_settings);
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, s_settings);
    }
}
