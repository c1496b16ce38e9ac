// Stand-in for UnityEngine's coroutine types: Coroutine, yield instructions and custom yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_until;
        public WaitForSecondsRealtime(float time) { m_until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < m_until;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting => !m_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting => m_predicate();
    }

    // A running routine: a stack of enumerators (nested IEnumerator yields run inline) and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_root;
        internal string m_name;
        internal bool m_done, m_invoke;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        object m_wait;
        float m_until;
        int m_frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator root) { m_owner = owner; m_root = root; m_stack.Push(root); }

        // phase 0 = after Update, 1 = after a FixedUpdate step, 2 = end of frame
        internal bool Ready(int phase) => !m_done && (m_wait is WaitForFixedUpdate ? phase == 1 : m_wait is WaitForEndOfFrame ? phase == 2
            : phase == 0 && m_frame != Time.frameCount && (m_wait is WaitForSeconds ? Time.time >= m_until : !(m_wait is Coroutine c) || c.m_done));

        internal void Step()
        {
            m_frame = Time.frameCount;
            while (!m_done)
            {
                if (m_stack.Count == 0) { m_done = true; return; }
                var e = m_stack.Peek();
                try
                {
                    if (!e.MoveNext()) { m_stack.Pop(); continue; }
                }
                catch (Exception x) { Debug.LogException(x); m_done = true; return; }
                m_wait = e.Current;
                if (m_wait is IEnumerator n) { m_stack.Push(n); continue; }
                if (m_wait is WaitForSeconds w) m_until = Time.time + w.m_Seconds;
                return;
            }
        }
    }
}
