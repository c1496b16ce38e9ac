// Stand-in for UnityEngine.UI's controls: Selectable and Button; the host taps a button with Press().
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        // As Unity: off if it or any enabled CanvasGroup on it or above is not interactable.
        public bool IsInteractable()
        {
            if (!m_Interactable)
                return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable)
                    return false;
            }
            return true;
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        // A tap as Unity's pointer click: ignored (false) when inactive or not interactable.
        public bool Press()
        {
            if (!isActiveAndEnabled || !IsInteractable())
                return false;
            m_OnClick.Invoke();
            return true;
        }
    }
}
