/*
 * Gives each subclass one shared instance. Instance finds an existing object of the type in the
 * scene or creates a new GameObject for it. Init runs once per object, from whichever of Awake or
 * first access comes first. HasInstance checks without creating one.
 */
using UnityEngine;

namespace Core.Utils
{
    public class MonoSingleton<T> : BaseBehaviour where T : MonoSingleton<T>
    {
        static T s_instance;
        bool m_initialised;

        public static T Instance
        {
            get { return GetTypedInstance<T>(); }
        }

        public static bool HasInstance
        {
            get { return s_instance != null; }
        }

        public static TSub GetTypedInstance<TSub>() where TSub : T
        {
            if (!(s_instance != null && s_instance is TSub))
            {
                // A stored instance that is not of the requested subtype is replaced by a search
                // for that subtype.
                TSub found = FindObjectOfType<TSub>();
                s_instance = found != null ? found : new GameObject(typeof(TSub).Name).AddComponent<TSub>();
                s_instance.InitOnce();
            }
            return (TSub)s_instance;
        }

        protected virtual void Init() { }

        public void Touch() { }

        void InitOnce()
        {
            if (!m_initialised)
            {
                m_initialised = true;
                Init();
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // The first object to wake becomes the instance, and a later duplicate leaves it in
            // place.
            if (s_instance == null)
            {
                s_instance = (T)this;
            }
            InitOnce();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Only the current instance clears the slot on destroy, so a destroyed duplicate does
            // not orphan it.
            if (ReferenceEquals(s_instance, this))
            {
                s_instance = null;
            }
        }
    }
}
