// Stand-in for UnityEngine's Physics2D and LayerMask: steps bodies (gravity, velocity), overlap queries and ignore lists; no collision detection.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };
    }

    public static class Physics2D
    {
        public const int AllLayers = -1;
        public const int DefaultRaycastLayers = -5;

        public static Vector2 gravity = new Vector2(0, -9.81f);
        public static bool autoSimulation = true;

        /// <summary>
        /// Each pair is stored in both orders so GetIgnoreCollision finds either order; nothing in
        /// this stub reads these sets or the layer table to skip contacts, while Unity's solver
        /// uses them.
        /// </summary>
        static readonly HashSet<(Collider2D, Collider2D)> s_ignored = new HashSet<(Collider2D, Collider2D)>();
        static readonly int[] s_ignoredLayers = new int[32];

        // Moves every simulated body of the live scene by one step; the engine calls it each frame while autoSimulation.
        public static bool Simulate(float step)
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                body.Step(step);
            }
            return true;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<Collider2D>();
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
            {
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Distance(point) <= radius)
                {
                    hits.Add(c);
                }
            }
            return hits.ToArray();
        }

        public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true)
        {
            if (ignore)
            {
                s_ignored.Add((a, b));
                s_ignored.Add((b, a));
            }
            else
            {
                s_ignored.Remove((a, b));
                s_ignored.Remove((b, a));
            }
        }

        public static bool GetIgnoreCollision(Collider2D a, Collider2D b) => s_ignored.Contains((a, b));

        public static void IgnoreLayerCollision(int a, int b, bool ignore = true)
        {
            if (ignore)
            {
                s_ignoredLayers[a] |= 1 << b;
                s_ignoredLayers[b] |= 1 << a;
            }
            else
            {
                s_ignoredLayers[a] &= ~(1 << b);
                s_ignoredLayers[b] &= ~(1 << a);
            }
        }

        public static bool GetIgnoreLayerCollision(int a, int b) => (s_ignoredLayers[a] & (1 << b)) != 0;
    }
}
