// Stand-in for UnityEngine's 2D colliders, PhysicsMaterial2D, Collision2D and ContactPoint2D (the host builds collisions).
using System;

namespace UnityEngine
{
    public class PhysicsMaterial2D : Object
    {
        public float bounciness;
        public float friction = 0.4f;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public PhysicsMaterial2D sharedMaterial;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        protected virtual Vector2 Extents => Vector2.zero;

        /// <summary>
        /// Rotation is ignored: a rotated box keeps its unrotated width and height, whereas Unity's
        /// bounds enclose the rotated shape.
        /// </summary>
        public virtual Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale, e = Extents;
                return new Bounds(transform.TransformPoint(offset), new Vector3(Math.Abs(e.x * s.x) * 2, Math.Abs(e.y * s.y) * 2, 0));
            }
        }

        // Distance from p to this collider's shape (0 inside); used by Physics2D.OverlapCircleAll.
        internal virtual float Distance(Vector2 p)
        {
            var b = bounds;
            float dx = Math.Max(Math.Max(b.min.x - p.x, p.x - b.max.x), 0), dy = Math.Max(Math.Max(b.min.y - p.y, p.y - b.max.y), 0);
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        float ScaledRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }

        public override Bounds bounds => new Bounds(transform.TransformPoint(offset), new Vector3(ScaledRadius * 2, ScaledRadius * 2, 0));

        internal override float Distance(Vector2 p) => Math.Max(Vector2.Distance(p, transform.TransformPoint(offset)) - ScaledRadius, 0);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        protected override Vector2 Extents => size / 2;
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        /// <summary>
        /// The box is symmetric about offset and sized by the largest absolute coordinate on each
        /// axis. Points (0,0), (2,0) and (0,1) give extents (2,1), a box four units wide centred on
        /// offset, which is wider than the tight box Unity computes.
        /// </summary>
        protected override Vector2 Extents
        {
            get
            {
                Vector2 e = Vector2.zero;
                foreach (var p in points)
                {
                    e = new Vector2(Math.Max(e.x, Math.Abs(p.x)), Math.Max(e.y, Math.Abs(p.y)));
                }
                return e;
            }
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; }
        public Vector2 normal { get; }
        public Collider2D collider { get; }
        public Collider2D otherCollider { get; }
        public Vector2 relativeVelocity { get; }
        public float separation { get; }

        public ContactPoint2D(Vector2 point, Vector2 normal, Collider2D collider = null, Collider2D otherCollider = null, Vector2 relativeVelocity = default, float separation = 0)
        {
            this.point = point;
            this.normal = normal;
            this.collider = collider;
            this.otherCollider = otherCollider;
            this.relativeVelocity = relativeVelocity;
            this.separation = separation;
        }

        public Rigidbody2D rigidbody => collider ? collider.attachedRigidbody : null;
    }

    // collider = the other object's collider, otherCollider = the receiver's own collider (as in Unity).
    public class Collision2D
    {
        public Collider2D collider { get; }
        public Collider2D otherCollider { get; }
        public Vector2 relativeVelocity { get; }
        public ContactPoint2D[] contacts { get; }

        public Collision2D(Collider2D collider, Collider2D otherCollider, Vector2 relativeVelocity, params ContactPoint2D[] contacts)
        {
            this.collider = collider;
            this.otherCollider = otherCollider;
            this.relativeVelocity = relativeVelocity;
            this.contacts = contacts ?? new ContactPoint2D[0];
        }

        public GameObject gameObject => collider ? collider.gameObject : null;
        public Transform transform => collider ? collider.transform : null;
        public Rigidbody2D rigidbody => collider ? collider.attachedRigidbody : null;
        public Rigidbody2D otherRigidbody => otherCollider ? otherCollider.attachedRigidbody : null;
        public int contactCount => contacts.Length;
        public ContactPoint2D GetContact(int i) => contacts[i];
    }
}
