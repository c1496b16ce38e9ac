// Stand-in for UnityEngine.MonoBehaviour: lifecycle messages by name, coroutines and Invoke.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_awoken, m_on, m_started, m_gone;

        internal override void Refresh()
        {
            var go = m_gameObject;
            if (go.m_asset || Engine.s_building > 0 || Engine.s_defer > 0) return;
            if (!m_gone && !m_awoken && go.activeInHierarchy) { m_awoken = true; Send("Awake"); }
            bool act = !m_gone && go.activeInHierarchy, on = act && m_awoken && m_enabled;
            if (!act) Stop(c => m_gone || !c.m_invoke);
            if (on == m_on) return;
            m_on = on;
            Send(on ? "OnEnable" : "OnDisable");
        }

        // Calls the named method (argc: its parameter count, -1 = 0 or 1); Engine.None when there is none.
        internal object Send(string name, object arg = null, int argc = 0)
        {
            var m = Engine.Method(GetType(), name, argc);
            if (m == null) return Engine.None;
            var ps = m.GetParameters();
            try
            {
                return m.Invoke(this, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        void Stop(Func<Coroutine, bool> which)
        {
            foreach (var c in Engine.s_coroutines) if (ReferenceEquals(c.m_owner, this) && which(c)) c.m_done = true;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!m_gameObject.activeInHierarchy || m_gone)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.Start(new Coroutine(this, routine));
        }
        public Coroutine StartCoroutine(string methodName)
        {
            var c = StartCoroutine(Send(methodName) as IEnumerator);
            if (c != null) c.m_name = methodName;
            return c;
        }
        public void StopCoroutine(IEnumerator routine) => Stop(c => !c.m_invoke && c.m_root == routine);
        public void StopCoroutine(Coroutine routine) => Stop(c => c == routine);
        public void StopCoroutine(string methodName) => Stop(c => !c.m_invoke && c.m_name == methodName);
        public void StopAllCoroutines() => Stop(c => !c.m_invoke);

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.Start(new Coroutine(this, Repeat(methodName, time, repeatRate)) { m_invoke = true, m_name = methodName });
        public void CancelInvoke() => Stop(c => c.m_invoke);
        public void CancelInvoke(string methodName) => Stop(c => c.m_invoke && c.m_name == methodName);
        public bool IsInvoking() => Engine.s_coroutines.Any(c => ReferenceEquals(c.m_owner, this) && c.m_invoke && !c.m_done);
        public bool IsInvoking(string methodName) => Engine.s_coroutines.Any(c => ReferenceEquals(c.m_owner, this) && c.m_invoke && !c.m_done && c.m_name == methodName);

        IEnumerator Repeat(string methodName, float time, float rate)
        {
            yield return new WaitForSeconds(time);
            while (true)
            {
                if (Send(methodName) == Engine.None) Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
                if (rate < 0) yield break;
                yield return new WaitForSeconds(rate);
            }
        }
    }
}
