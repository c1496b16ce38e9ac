// Stand-in for the Unity player loop, driven by the host (the game never calls it).
// Hooks for other stand-ins: Engine.FixedHooks runs after each FixedUpdate step (physics), Engine.FrameHooks after
// LateUpdate (Animator advance); subscribe once (static ctor), Reset keeps them. Instantiate copies ALL instance fields
// of stand-in types (this assembly) and closures, and Unity-serialized fields of game types, so stand-in config
// (e.g. Animator states) is cloned by itself; mark runtime-only fields of stand-ins [NonSerialized].
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<(Object o, float t)> s_destroys = new List<(Object, float)>();
        internal static int s_prefab, s_defer, s_building;
        internal static readonly object None = new object();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
        static float s_fixedAcc;

        public static event Action FixedHooks, FrameHooks;

        public static IEnumerable<GameObject> Live => s_objects.Where(g => !g.m_destroyed).ToArray();

        // Unloads the previous scene (but DontDestroyOnLoad objects); Awake/OnEnable of the new objects run after build.
        public static void LoadScene(Action build)
        {
            // The whole scene swap happens inside this call, whereas Unity's
            // SceneManager.LoadScene completes it on the next frame.
            foreach (var g in s_objects.ToArray()) if (g.m_transform.m_parent is null && !g.m_keep) Kill(g);
            Time.s_levelLoad = Time.time;
            s_defer++;
            try { build(); }
            finally { s_defer--; }
            foreach (var g in s_objects.ToArray()) foreach (var c in g.m_components.ToArray()) c.Refresh();
        }

        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            s_prefab++;
            try
            {
                var g = new GameObject(name);
                build(g);
                return g;
            }
            finally { s_prefab--; }
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Ceiling(seconds * 60f - 1e-3f); i > 0; i--) Frame();
        }

        public static void Frame(float dt = 1f / 60f)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.s_delta = dt * Time.timeScale;
            Time.time += Time.s_delta;
            Time.unscaledTime += dt;
            Input.BeginFrame();
            foreach (var b in s_behaviours.ToArray())
                if (b.m_on && !b.m_started)
                {
                    b.m_started = true;
                    if (b.Send("Start") is IEnumerator e) b.StartCoroutine(e);
                }
            // The loop runs as many FixedUpdate steps as the accumulated scaled time holds, with
            // no upper limit, whereas Unity caps the time a single frame may feed the fixed steps
            // at Time.maximumDeltaTime.
            for (s_fixedAcc += Time.s_delta; s_fixedAcc >= Time.fixedDeltaTime; s_fixedAcc -= Time.fixedDeltaTime)
            {
                Time.s_inFixed = true;
                Each("FixedUpdate");
                FixedHooks?.Invoke();
                Resume(1);
                Time.s_inFixed = false;
            }
            Each("Update");
            Resume(0);
            Each("LateUpdate");
            FrameHooks?.Invoke();
            Resume(2);
            var due = s_destroys.Where(d => d.t <= Time.time).ToList();
            s_destroys.RemoveAll(d => d.t <= Time.time);
            foreach (var d in due) Kill(d.o);
            s_behaviours.RemoveAll(b => b.m_gone);
            s_objects.RemoveAll(g => g.m_destroyed);
        }

        public static void Reset()
        {
            foreach (var g in s_objects.ToArray()) if (g.m_transform.m_parent is null) Kill(g);
            s_objects.Clear(); s_behaviours.Clear(); s_coroutines.Clear(); s_destroys.Clear();
            s_fixedAcc = 0;
            Time.Reset(); Input.Reset(); Resources.Reset(); PlayerPrefs.Reset();
        }

        public static void SendApplicationPause(bool paused) => SendAll("OnApplicationPause", paused, 1);
        public static void SendApplicationQuit() => SendAll("OnApplicationQuit", null, 0);

        static void SendAll(string message, object arg, int argc)
        {
            foreach (var b in s_behaviours.ToArray())
                if (b.m_awoken && !b.m_gone && b.m_gameObject.activeInHierarchy) b.Send(message, arg, argc);
        }

        static void Each(string message)
        {
            foreach (var b in s_behaviours.ToArray()) if (b.m_on && b.m_started) b.Send(message);
        }

        internal static Coroutine Start(Coroutine c)
        {
            s_coroutines.Add(c);
            return Step(c);
        }

        // Steps c and queues it behind the routines that yielded before it: Unity resumes equal waits in yield order.
        static Coroutine Step(Coroutine c)
        {
            c.Step();
            s_coroutines.Remove(c);
            s_coroutines.Add(c);
            return c;
        }

        static void Resume(int phase)
        {
            foreach (var c in s_coroutines.ToArray()) if (c.Ready(phase)) Step(c);
            s_coroutines.RemoveAll(c => c.m_done);
        }

        internal static MethodInfo Method(Type t, string name, int argc)
        {
            if (s_methods.TryGetValue((t, name, argc), out var m)) return m;
            for (var b = t; m == null && b != null && b != typeof(MonoBehaviour); b = b.BaseType)
                m = b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x =>
                    x.Name == name && !x.IsGenericMethodDefinition && (argc < 0 ? x.GetParameters().Length <= 1 : x.GetParameters().Length == argc));
            return s_methods[(t, name, argc)] = m;
        }

        // Destroys now: OnDisable then OnDestroy (if awoken) for every MonoBehaviour below, then marks all destroyed.
        internal static void Kill(Object o)
        {
            if (o is null || o.m_destroyed) return;
            if (o is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
            if ((o as GameObject ?? (o as Component)?.m_gameObject)?.m_asset == true) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
            if (o is Component c)
            {
                if (c is MonoBehaviour b) { b.m_gone = true; b.Refresh(); if (b.m_awoken) b.Send("OnDestroy"); }
                c.m_gameObject.m_components.Remove(c);
                c.m_destroyed = true;
                return;
            }
            if (!(o is GameObject g)) { o.m_destroyed = true; return; }
            var all = new List<GameObject>();
            g.Subtree(all);
            g.m_dying = true;
            var mbs = all.SelectMany(x => x.m_components).OfType<MonoBehaviour>().ToArray();
            foreach (var b in mbs) { b.m_gone = true; b.Refresh(); }
            foreach (var b in mbs) if (b.m_awoken) b.Send("OnDestroy");
            foreach (var x in all)
            {
                x.m_destroyed = true;
                foreach (var k in x.m_components) k.m_destroyed = true;
            }
            g.m_transform.m_parent?.m_children.Remove(g.m_transform);
        }
    }
}
