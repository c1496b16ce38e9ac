/*
 * Keeps a stack of instantiated screens under the root canvas; the last list entry is the top.
 * Only the top is active, except right after a push behind. Entries for destroyed screens are
 * pruned before use. SetRootCanvas must be called before any push.
 */
using System.Collections.Generic;
using Core.Utils;
using UnityEngine;

namespace UI
{
    public class ScreenManager : MonoSingleton<ScreenManager>
    {
        readonly List<Screen> m_screens = new List<Screen>();
        Canvas m_rootCanvas;

        public void SetRootCanvas(Canvas canvas)
        {
            m_rootCanvas = canvas;
        }

        public Canvas GetCanvas()
        {
            return m_rootCanvas;
        }

        public Screen PushScreen(string path, bool pushBehind = false)
        {
            // Loads the prefab from Resources. A missing path or missing Screen component fails
            // here.
            return PushScreen(Resources.Load<GameObject>(path).GetComponent<Screen>(), pushBehind);
        }

        public Screen PushScreen(Screen prefab, bool pushBehind = false)
        {
            m_screens.RemoveAll(s => s == null);
            Screen top = m_screens.Count > 0 ? m_screens[m_screens.Count - 1] : null;
            // A normal push hides the current top.
            if (top != null && !pushBehind)
            {
                top.gameObject.SetActive(false);
            }
            Screen screen = Instantiate(prefab, m_rootCanvas.transform);
            // Push behind: the new screen starts inactive, takes the top's sibling index so it
            // draws beneath, and goes just under the top in the list. [A,B] plus C behind gives
            // [A,C,B], and popping B shows C.
            if (top != null && pushBehind)
            {
                screen.gameObject.SetActive(false);
                screen.transform.SetSiblingIndex(top.transform.GetSiblingIndex());
                m_screens.Insert(m_screens.Count - 1, screen);
            }
            else
            {
                m_screens.Add(screen);
            }
            return screen;
        }

        public Screen ReplaceScreen(string path, bool pushBehind = false)
        {
            RemoveTop();
            return PushScreen(path, pushBehind);
        }

        public Screen ReplaceAllScreens(string path)
        {
            while (m_screens.Count > 0)
            {
                // Every screen is removed first, so the new screen is the only one on the stack.
                RemoveTop();
            }
            return PushScreen(path);
        }

        public void PopScreen()
        {
            RemoveTop();
            if (m_screens.Count > 0)
            {
                // Reactivates the screen that is now on top.
                m_screens[m_screens.Count - 1].gameObject.SetActive(true);
            }
        }

        void RemoveTop()
        {
            m_screens.RemoveAll(s => s == null);
            if (m_screens.Count > 0)
            {
                // Destroy takes effect at the end of the frame, but the entry leaves the list at
                // once.
                Destroy(m_screens[m_screens.Count - 1].gameObject);
                m_screens.RemoveAt(m_screens.Count - 1);
            }
        }
    }
}
