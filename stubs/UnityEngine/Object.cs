// Stand-in for UnityEngine.Object: identity, destroyed-equals-null, Destroy, Find, and Instantiate's deep clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        [NonSerialized] readonly int m_id = ++s_nextId;
        [NonSerialized] internal bool m_destroyed;
        [NonSerialized] string m_name = "";

        public virtual string name { get => m_name; set => m_name = value; }
        public int GetInstanceID() => m_id;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        /// <summary>
        /// Only references are compared, so a destroyed object does not equal null here; Unity's
        /// Equals uses the same destroyed-is-null rule as ==.
        /// </summary>
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => m_id;

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.m_destroyed, bn = b is null || b.m_destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null || o.m_destroyed);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!(obj is null)) Engine.s_destroys.Add((obj, Time.time + t));
        }
        public static void DestroyImmediate(Object obj) => Engine.Kill(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (!(go is null)) go.m_transform.root.m_gameObject.m_keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type t) => FindObjectsOfType(t).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        /// <summary>
        /// Only components are searched, so FindObjectsOfType(typeof(GameObject)) gives an empty
        /// array here, where Unity returns the active GameObjects.
        /// </summary>
        public static Object[] FindObjectsOfType(Type t) =>
            Engine.s_objects.Where(g => !g.m_destroyed && g.activeInHierarchy).SelectMany(g => g.m_components).Where(t.IsInstanceOfType).ToArray();

        public static Object Instantiate(Object original) => Clone(original, null, false, false, default, default);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, false, default, default);
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) => Clone(original, parent, worldPositionStays, false, default, default);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, false, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Clone(original, parent, false, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, false, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, false, default, default);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, false, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, false, true, position, rotation);

        static Object Clone(Object original, Transform parent, bool stays, bool hasPos, Vector3 pos, Quaternion rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var src = original as GameObject ?? (original as Component)?.m_gameObject;
            if (src is null)
            {
                var o = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = o;
                CopyFields(original, o, map);
                o.name = original.name + "(Clone)";
                return o;
            }
            var pairs = new List<(Component, Component)>();
            Engine.s_building++;
            GameObject root;
            try
            {
                root = CloneTree(src, map, pairs);
                foreach (var (a, b) in pairs) CopyFields(a, b, map);
                root.name = src.name + "(Clone)";
                Transform t = root.m_transform, st = src.m_transform;
                if (hasPos) { t.SetParent(parent, false); t.position = pos; t.rotation = rot; }
                else if (!(parent is null) && !stays) t.SetParent(parent, false);
                else { t.m_localPosition = st.position; t.m_localRotation = st.rotation; t.SetParent(parent, true); }
            }
            finally { Engine.s_building--; }
            root.RefreshTree();
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject s, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(s.name, s.m_transform.GetType()) { m_activeSelf = s.m_activeSelf, tag = s.tag, layer = s.layer };
            map[s] = g;
            foreach (var c in s.m_components)
            {
                var n = c is Transform ? g.m_transform : g.AddRaw(c.GetType());
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var ch in s.m_transform.m_children)
            {
                var cg = CloneTree(ch.m_gameObject, map, pairs);
                cg.m_transform.m_parent = g.m_transform;
                g.m_transform.m_children.Add(cg.m_transform);
            }
            return g;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            (from as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (var f in Fields(from.GetType(), true)) f.SetValue(to, Copy(f.GetValue(from), map));
            (to as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        // Copies a field value: refs into the cloned hierarchy are remapped, [Serializable] data, arrays, lists,
        // dictionaries and closures deep-copied, delegates re-bound to remapped targets, everything else shared.
        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v is null) return null;
            if (map.TryGetValue(v, out var m)) return m;
            var t = v.GetType();
            if (v is Object || v is string || v is MemberInfo || Trivial(t)) return v;
            if (v is Delegate d)
            {
                var list = d.GetInvocationList();
                for (int i = 0; i < list.Length; i++)
                {
                    var x = list[i];
                    var nt = x.Target is null ? null : Copy(x.Target, map);
                    if (!ReferenceEquals(nt, x.Target)) list[i] = Delegate.CreateDelegate(x.GetType(), nt, x.Method);
                }
                return Delegate.Combine(list);
            }
            if (v is Array a)
            {
                var c = (Array)a.Clone();
                map[v] = c;
                if (!Trivial(t.GetElementType())) for (int i = 0; i < c.Length; i++) c.SetValue(Copy(a.GetValue(i), map), i);
                return c;
            }
            bool gen = t.IsGenericType && t.Namespace == "System.Collections.Generic";
            if (gen && v is IList l)
            {
                var c = (IList)Activator.CreateInstance(t);
                map[v] = c;
                foreach (var x in l) c.Add(Copy(x, map));
                return c;
            }
            if (gen && v is IDictionary dict)
            {
                var c = (IDictionary)Activator.CreateInstance(t);
                map[v] = c;
                foreach (DictionaryEntry e in dict) c[Copy(e.Key, map)] = Copy(e.Value, map);
                return c;
            }
            bool closure = t.IsDefined(typeof(CompilerGeneratedAttribute));
            if (!t.IsValueType && !closure && !Custom(t) || Fields(t, true).Length == 0) return v;
            var n = t.IsValueType ? v : closure ? RuntimeHelpers.GetUninitializedObject(t) : New(t);
            // Each copied reference value is recorded, so two fields sharing one [Serializable]
            // instance still share one copy in the clone; Unity's serializer gives each such field
            // its own copy.
            if (!t.IsValueType) map[v] = n;
            CopyFields(v, n, map);
            return n;
        }

        internal static object New(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) == null
            ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);

        static readonly Dictionary<Type, bool> s_trivial = new Dictionary<Type, bool>();
        static bool Trivial(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (!t.IsValueType) return false;
            if (s_trivial.TryGetValue(t, out var r)) return r;
            s_trivial[t] = true;
            return s_trivial[t] = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).All(f => Trivial(f.FieldType));
        }

        static readonly Dictionary<(Type, bool), FieldInfo[]> s_fields = new Dictionary<(Type, bool), FieldInfo[]>();
        // Unity's serialized fields (public or [SerializeField], not [NonSerialized]/static/readonly, of a serializable
        // type), base class first. copy: stand-in (this assembly) types and closures give all their instance fields,
        // JSON (copy false) leaves out Object references.
        internal static FieldInfo[] Fields(Type t, bool copy)
        {
            if (s_fields.TryGetValue((t, copy), out var r)) return r;
            var list = new List<FieldInfo>();
            for (var b = t; b != null && b != typeof(Object) && b != typeof(Component) && !Sys(b); b = b.BaseType)
            {
                bool all = copy && (b.Assembly == typeof(Object).Assembly || b.IsDefined(typeof(CompilerGeneratedAttribute)));
                list.InsertRange(0, b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f =>
                    !f.IsDefined(typeof(NonSerializedAttribute)) && (all || !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                    && Serializable(f.FieldType) && (copy || !typeof(Object).IsAssignableFrom(Elem(f.FieldType))))));
            }
            return s_fields[(t, copy)] = list.ToArray();
        }

        /// <summary>
        /// A multidimensional array such as int[,] also yields its element type, so such fields
        /// count as serialized here and are copied and written to JSON; Unity's serializer skips
        /// multidimensional arrays.
        /// </summary>
        internal static Type Elem(Type t) => t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : t;

        static bool Serializable(Type t)
        {
            var e = Elem(t);
            if (e != t) return e == Elem(e) && Serializable(e);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || !typeof(Delegate).IsAssignableFrom(t)
                && Custom(t);
        }

        // A [Serializable] type of the game (not of the .NET library), or any stand-in data type.
        internal static bool Custom(Type t) => ((t.Attributes & TypeAttributes.Serializable) != 0 || t.Assembly == typeof(Object).Assembly) && !Sys(t);
        static bool Sys(Type t) => t.Namespace == "System" || (t.Namespace ?? "").StartsWith("System.");
    }
}
