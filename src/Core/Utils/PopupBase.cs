/*
 * Popups are loaded by Resources path and created under the screen manager's canvas. ShowPopup
 * returns the requested component. Each popup registers its instance id with PopupTracker while
 * enabled and removes it when disabled.
 */
using UI;
using UnityEngine;

namespace Core.Utils
{
    public class PopupBase : BaseBehaviour
    {
        public static T ShowPopup<T>(string path) where T : Component
        {
            GameObject prefab = Resources.Load<GameObject>(path);
            return Instantiate(prefab, ScreenManager.Instance.GetCanvas().transform).GetComponent<T>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            PopupTracker.Instance.Register(GetInstanceID());
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // The check stops a popup disabled during teardown from creating a new tracker just to
            // unregister.
            if (PopupTracker.HasInstance)
            {
                PopupTracker.Instance.Unregister(GetInstanceID());
            }
        }
    }
}
