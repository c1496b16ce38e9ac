// Stand-in for UnityEngine.Input: keys and mouse fed by the host (SetKeyDown, SetMouse), edges per frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_pending = new HashSet<KeyCode>(), s_held = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
        static readonly Queue<(Vector3, bool)> s_mouse = new Queue<(Vector3, bool)>();
        static bool s_button, s_down, s_released;

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get; private set; }
        public static bool GetKeyDown(KeyCode key) => s_held.Contains(key);
        public static bool GetKey(KeyCode key) => s_held.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_up.Contains(key);
        public static bool GetMouseButtonDown(int button) => button == 0 && s_down;
        public static bool GetMouseButton(int button) => button == 0 && s_button;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_released;

        // Host: the key is down (and held) during the next frame only, up the frame after.
        public static void SetKeyDown(KeyCode key) => s_pending.Add(key);
        // Host: queues a mouse state; each frame takes the next queued one (so a press and release make a click).
        public static void SetMouse(Vector3 screenPos, bool held) => s_mouse.Enqueue((screenPos, held));

        internal static void BeginFrame()
        {
            s_up.Clear();
            s_up.UnionWith(s_held);
            s_up.ExceptWith(s_pending);
            s_held.Clear();
            s_held.UnionWith(s_pending);
            s_pending.Clear();
            bool was = s_button;
            if (s_mouse.Count > 0) (mousePosition, s_button) = s_mouse.Dequeue();
            s_down = s_button && !was;
            s_released = !s_button && was;
        }

        internal static void Reset()
        {
            s_pending.Clear(); s_held.Clear(); s_up.Clear(); s_mouse.Clear();
            s_button = s_down = s_released = false;
            mousePosition = Vector3.zero;
        }
    }
}
