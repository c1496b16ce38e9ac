/*
 * Base for the game's behaviours. It gives empty virtual Unity lifecycle methods that subclasses
 * override, calling base. Invoke runs an action after a delay on a coroutine, so it waits in
 * scaled time and does not run if the object is disabled first.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Core.Utils
{
    public class BaseBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void Update() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public void Invoke(Action action, float delay)
        {
            StartCoroutine(InvokeAfter(action, delay));
        }

        IEnumerator InvokeAfter(Action action, float delay)
        {
            yield return new WaitForSeconds(delay);
            action();
        }
    }
}
