// Stand-in for UnityEngine's rendering types (renderers, sprites, textures, materials, line, particles, TextMesh, Font): they keep what is set on them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        /// <summary>
        /// Unity takes a normalized pivot and reports sprite.pivot in pixels; here the argument is
        /// stored unchanged, so pivot reads back exactly as passed.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot };
    }

    public class Shader : Object
    {
        /// <summary>
        /// Unity returns null for a shader name it cannot find; this stub always returns a new
        /// Shader carrying the name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; }
    }

    public class Font : Object
    {
        public Material material;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] List<Vector3> m_positions = new List<Vector3>();

        public int positionCount
        {
            get => m_positions.Count;
            set
            {
                while (m_positions.Count < value) m_positions.Add(Vector3.zero);
                m_positions.RemoveRange(value, m_positions.Count - value);
            }
        }

        public void SetPosition(int index, Vector3 position) => m_positions[index] = position;
        public Vector3 GetPosition(int index) => m_positions[index];

        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < m_positions.Count; i++)
            {
                m_positions[i] = positions[i];
            }
        }
    }

    // Plays for main.duration seconds of scaled time (or until Stop when main.loop).
    public class ParticleSystem : Component
    {
        public struct MainModule
        {
            readonly ParticleSystem m_system;

            internal MainModule(ParticleSystem system) { m_system = system; }

            public float duration { get => m_system.m_duration; set => m_system.m_duration = value; }
            public bool loop { get => m_system.m_loop; set => m_system.m_loop = value; }
        }

        [SerializeField] float m_duration = 5f;
        [SerializeField] bool m_loop = true;
        [NonSerialized] float m_startTime = -1;

        public MainModule main => new MainModule(this);

        public bool isPlaying => m_startTime >= 0 && (m_loop || Time.time - m_startTime < m_duration);

        public void Play() => m_startTime = Time.time;
        public void Stop() => m_startTime = -1;
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text;
        public Font font;
        public int fontSize;
        public TextAnchor anchor;
        public Color color = Color.white;
    }
}
