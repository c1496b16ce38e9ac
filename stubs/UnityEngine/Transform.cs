// Stand-in for UnityEngine.Transform and RectTransform: hierarchy, local/world position, rotation, scale, UI rect.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_parent;
        [NonSerialized] internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public Transform root => m_parent is null ? this : m_parent.root;
        public int childCount => m_children.Count;
        public Transform GetChild(int index) => m_children[index];
        public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_parent)) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            m_parent?.m_children.Remove(this);
            m_parent = p;
            p?.m_children.Add(this);
            if (worldPositionStays) { position = wp; rotation = wr; m_localScale = p is null ? ws : Div(ws, p.lossyScale); }
            m_gameObject.RefreshTree();
        }
        public void DetachChildren() { foreach (var c in m_children.ToArray()) c.SetParent(null); }

        /// <summary>
        /// For a root object this gives 0 and SetSiblingIndex does nothing, whereas Unity orders
        /// root objects within their scene.
        /// </summary>
        public int GetSiblingIndex() => m_parent is null ? 0 : m_parent.m_children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if (m_parent is null) return;
            var l = m_parent.m_children;
            l.Remove(this);
            l.Insert(Math.Clamp(index, 0, l.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
                if ((t = t.m_children.FirstOrDefault(c => c.m_gameObject.name == part)) is null) return null;
            return t;
        }

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value; }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
        public Vector3 localEulerAngles { get => m_localRotation.eulerAngles; set => m_localRotation = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => m_parent is null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
            set => m_localPosition = m_parent is null ? value : m_parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_parent is null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => m_localRotation = m_parent is null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_parent is null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);
        /// <summary>
        /// Read-only here; Unity also lets up, right and forward be assigned to turn the transform.
        /// </summary>
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 forward => rotation * Vector3.forward;

        /// <summary>
        /// Built from position, rotation and lossyScale, so unlike Unity's full matrix it cannot
        /// show the skew of a rotated child under a non-uniformly scaled parent.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p) => Div(Quaternion.Inverse(rotation) * (p - position), lossyScale);
        public void Translate(Vector3 translation) => position += rotation * translation;
        public void Rotate(Vector3 eulers) => m_localRotation = m_localRotation * Quaternion.Euler(eulers);

        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
    }

    // localPosition stays the primary value; anchoredPosition is the pivot's offset from the anchor reference point.
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        public Rect rect
        {
            get
            {
                var p = (m_parent as RectTransform)?.rect.size ?? Vector2.zero;
                float w = sizeDelta.x + (anchorMax.x - anchorMin.x) * p.x, h = sizeDelta.y + (anchorMax.y - anchorMin.y) * p.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }

        Vector2 AnchorRef()
        {
            if (!(m_parent is RectTransform p)) return Vector2.zero;
            var r = p.rect;
            return new Vector2(r.x + r.width * Mathf.LerpUnclamped(anchorMin.x, anchorMax.x, pivot.x), r.y + r.height * Mathf.LerpUnclamped(anchorMin.y, anchorMax.y, pivot.y));
        }
        public Vector2 anchoredPosition
        {
            get => (Vector2)m_localPosition - AnchorRef();
            set { var r = AnchorRef(); m_localPosition = new Vector3(value.x + r.x, value.y + r.y, m_localPosition.z); }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y);
            set
            {
                var d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += new Vector2(d.x * (1 - pivot.x), d.y * (1 - pivot.y));
            }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + new Vector2(sizeDelta.x * (1 - pivot.x), sizeDelta.y * (1 - pivot.y));
            set
            {
                var d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += new Vector2(d.x * pivot.x, d.y * pivot.y);
            }
        }
    }
}
