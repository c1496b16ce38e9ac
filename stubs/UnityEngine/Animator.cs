// Stand-in for UnityEngine's Animator: states with a length and events set up by the host, advanced once a frame.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public int intParameter;
        public float floatParameter;
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public struct AnimatorStateInfo
    {
        internal string m_name;

        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }

        public bool IsName(string name) => name == m_name || (m_name != null && name.EndsWith("." + m_name));
    }

    public class Animator : Behaviour
    {
        [Serializable]
        class State
        {
            public string name;
            public float length;
            public AnimationEvent[] events;
        }

        [Serializable]
        class Transition
        {
            public string parameter;
            public string state;
        }

        public float speed = 1f;
        public AnimatorUpdateMode updateMode;
        public RuntimeAnimatorController runtimeAnimatorController;
        [SerializeField] List<State> m_states = new List<State>();
        [SerializeField] List<Transition> m_transitions = new List<Transition>();

        [NonSerialized] State m_current;
        [NonSerialized] float m_time;
        [NonSerialized] readonly Dictionary<string, object> m_params = new Dictionary<string, object>();

        static Animator() => Engine.FrameHooks += AdvanceAll;

        // Host config: a state of the given length (seconds) whose events fire by SendMessage; the first added is the default state.
        public void AddState(string name, float length, params AnimationEvent[] events)
        {
            m_states.RemoveAll(s => s.name == name);
            m_states.Add(new State { name = name, length = length, events = events });
        }

        // Host config: SetTrigger(parameter) or SetBool(parameter, true) plays the state.
        public void AddTransition(string parameter, string state) => m_transitions.Add(new Transition { parameter = parameter, state = state });

        State Find(string name)
        {
            var s = m_states.Find(x => x.name == name);
            // A name never added plays a made-up 0.5-second state with no events in this stub,
            // whereas Unity logs a warning and keeps its current state.
            return s ?? new State { name = name, length = 0.5f, events = new AnimationEvent[0] };
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            var s = Find(stateName);
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (m_current != null && m_current.name == s.name)
                {
                    return;
                }
                normalizedTime = 0;
            }
            m_current = s;
            m_time = normalizedTime * s.length;
        }

        /// <summary>
        /// layerIndex is ignored because this stub has a single layer; Unity reads the state of the
        /// given layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var s = m_current ?? (m_states.Count > 0 ? m_states[0] : null);
            return s == null ? default : new AnimatorStateInfo { m_name = s.name, length = s.length, normalizedTime = s.length > 0 ? m_time / s.length : 1f };
        }

        /// <summary>
        /// A transition takes effect as soon as its parameter is set, with no conditions, blend or
        /// exit time, whereas Unity evaluates transitions during its own update.
        /// </summary>
        void Fire(string parameter)
        {
            var t = m_transitions.Find(x => x.parameter == parameter);
            if (t != null)
            {
                m_params.Remove(parameter);
                Play(t.state, -1, 0);
            }
        }

        public void SetTrigger(string name) { m_params[name] = true; Fire(name); }
        public void ResetTrigger(string name) => m_params.Remove(name);

        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            m_params[name] = value;
            if (value && !was)
            {
                Fire(name);
                m_params[name] = true;
            }
        }

        public bool GetBool(string name) => m_params.TryGetValue(name, out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => m_params[name] = value;
        public float GetFloat(string name) => m_params.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetInteger(string name, int value) => m_params[name] = value;
        public int GetInteger(string name) => m_params.TryGetValue(name, out var v) && v is int i ? i : 0;

        // One frame: the current state (default: the first added) advances by speed * dt and fires the events it passes.
        internal void Advance()
        {
            if (m_current == null)
            {
                if (m_states.Count == 0)
                {
                    return;
                }
                m_current = m_states[0];
            }
            var s = m_current;
            // AnimatePhysics is treated like Normal here: the state advances once a frame by
            // Time.deltaTime, where Unity steps it with the physics loop.
            float from = m_time, dt = updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            m_time += speed * dt;
            if (s.events == null)
            {
                return;
            }
            // States never loop: m_time keeps growing past length, so each event fires at most
            // once per entry into the state, while a looping Unity clip fires its events every
            // cycle.
            foreach (var e in s.events)
            {
                if (e.time >= from && e.time < m_time && m_current == s && this)
                {
                    Send(e);
                }
            }
        }

        void Send(AnimationEvent e)
        {
            int receivers = 0;
            foreach (var mb in GetComponents<MonoBehaviour>())
            {
                MethodInfo m = null;
                for (var t = mb.GetType(); t != null && m == null; t = t.BaseType)
                {
                    m = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                        x => x.Name == e.functionName && x.GetParameters().Length <= 1);
                }
                if (m == null)
                {
                    continue;
                }
                var ps = m.GetParameters();
                var pt = ps.Length == 0 ? null : ps[0].ParameterType;
                object arg = pt == typeof(string) ? e.stringParameter : pt == typeof(int) ? e.intParameter : pt == typeof(float) ? e.floatParameter : (object)e;
                m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, pt == null ? null : new[] { arg }, null);
                receivers++;
            }
            if (receivers == 0)
            {
                Debug.LogError("AnimationEvent '" + e.functionName + "' on '" + name + "' has no receiver!");
            }
        }

        internal static void AdvanceAll()
        {
            foreach (var a in Object.FindObjectsOfType<Animator>())
            {
                if (a.isActiveAndEnabled)
                {
                    a.Advance();
                }
            }
        }
    }
}
