// Stand-in for UnityEngine.Component and Behaviour: owner GameObject, lookups and messages, enabled state.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal static GameObject s_owner;
        internal GameObject m_gameObject;

        /// <summary>
        /// The owner is taken from the static s_owner at construction, so a component made with new
        /// outside that setup has a null gameObject. Unity warns against creating components with
        /// new.
        /// </summary>
        public Component() { m_gameObject = s_owner; }

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.m_transform;
        public override string name { get => m_gameObject.name; set => m_gameObject.name = value; }
        public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }
        public bool CompareTag(string tag) => m_gameObject.CompareTag(tag);

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();

        public void SendMessage(string methodName, SendMessageOptions options) => m_gameObject.SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            m_gameObject.SendMessage(methodName, value, options);
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            m_gameObject.BroadcastMessage(methodName, value, options);

        // Brings the lifecycle (Awake/OnEnable/OnDisable) in line with the active/enabled state; MonoBehaviour only.
        internal virtual void Refresh() { }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get => m_enabled;
            set { if (m_enabled != value) { m_enabled = value; Refresh(); } }
        }
        public bool isActiveAndEnabled => m_enabled && m_gameObject.activeInHierarchy;
    }
}
