// Stand-in for UnityEngine.GameObject: component list, active state, tag/layer, messages and Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true, m_asset, m_keep, m_dying;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_asset = Engine.s_prefab > 0;
            if (!m_asset) Engine.s_objects.Add(this);
            AddRaw(typeof(Transform));
            foreach (var t in components) AddComponent(t);
        }

        public GameObject gameObject => this;
        public Transform transform => m_transform;
        /// <summary>
        /// Any string is accepted as the tag in this stub; Unity throws for a tag that is not
        /// defined in its tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored as the layer here; Unity logs an error for a layer outside 0 to 31 and
        /// does not set it.
        /// </summary>
        public int layer { get; set; }
        public bool CompareTag(string tag) => this.tag == tag;
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && !m_dying && (m_transform.m_parent is null || m_transform.m_parent.m_gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            RefreshTree();
        }

        internal void RefreshTree()
        {
            foreach (var c in m_components.ToArray()) c.Refresh();
            foreach (var t in m_transform.m_children.ToArray()) t.m_gameObject.RefreshTree();
        }

        internal void Subtree(List<GameObject> list, bool inactive = true)
        {
            if (!inactive && !activeInHierarchy) return;
            list.Add(this);
            foreach (var t in m_transform.m_children) t.m_gameObject.Subtree(list, inactive);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var q in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (q != null && GetComponent(q) == null) AddComponent(q);
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(type) != null)
            {
                Debug.LogError("Can't add component '" + type.Name + "' to " + name + " because it doesn't allow multiple instances.");
                return null;
            }
            var c = AddRaw(type);
            c.Refresh();
            return c;
        }

        // Creates the component without lifecycle; a RectTransform replaces the plain Transform (UI objects).
        internal Component AddRaw(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type) && !(m_transform is null) && (type == m_transform.GetType() || type == typeof(Transform))) return m_transform;
            Component.s_owner = this;
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            if (c is Transform t)
            {
                var old = m_transform;
                m_transform = t;
                m_components.Insert(0, t);
                if (!(old is null))
                {
                    m_components.Remove(old);
                    old.m_destroyed = true;
                    t.m_localPosition = old.m_localPosition; t.m_localRotation = old.m_localRotation; t.m_localScale = old.m_localScale;
                    t.m_parent = old.m_parent;
                    if (!(t.m_parent is null)) t.m_parent.m_children[t.m_parent.m_children.IndexOf(old)] = t;
                    foreach (var ch in old.m_children) { ch.m_parent = t; t.m_children.Add(ch); }
                }
            }
            else m_components.Add(c);
            if (c is MonoBehaviour b && !m_asset) Engine.s_behaviours.Add(b);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_components) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type) => m_components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => m_components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<GameObject>();
            Subtree(l, includeInactive);
            return l.SelectMany(g => g.m_components.OfType<T>()).ToArray();
        }
        /// <summary>
        /// Components on inactive objects are returned too; Unity's GetComponentInParent with no
        /// argument finds them only on active GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = m_transform; !(t is null); t = t.m_parent)
                if (t.m_gameObject.GetComponent<T>() is T c) return c;
            return default;
        }

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Receive(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            var l = new List<GameObject>();
            Subtree(l, false);
            bool got = false;
            foreach (var g in l) got |= g.Receive(methodName, value);
            if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        bool Receive(string methodName, object value)
        {
            bool got = false;
            foreach (var c in m_components.ToArray())
                if (c is MonoBehaviour b) got |= b.Send(methodName, value, -1) != Engine.None;
            return got;
        }

        /// <summary>
        /// The name must match whole, so "Parent/Child" finds only an object with that literal
        /// name; Unity reads a slash as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Engine.Live.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }
}
