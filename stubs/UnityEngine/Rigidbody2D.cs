// Stand-in for UnityEngine's Rigidbody2D and its enums: a body that Physics2D.Simulate moves (no collision solving).
using System;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public enum ForceMode2D { Force = 0, Impulse = 1 }

    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public class Rigidbody2D : Component
    {
        [NonSerialized] public Vector2 velocity;
        [NonSerialized] public float angularVelocity;
        public float gravityScale = 1f;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool simulated = true;
        [SerializeField] RigidbodyType2D m_bodyType;
        public RigidbodyConstraints2D constraints;

        [NonSerialized] Vector2 m_force;
        [NonSerialized] float m_torque;

        static Rigidbody2D() => Engine.FixedHooks += () => { if (Physics2D.autoSimulation) Physics2D.Simulate(Time.fixedDeltaTime); };

        // A static body stands still.
        public RigidbodyType2D bodyType
        {
            get => m_bodyType;
            set
            {
                m_bodyType = value;
                if (value == RigidbodyType2D.Static) Sleep();
            }
        }

        public bool isKinematic
        {
            get => bodyType == RigidbodyType2D.Kinematic;
            set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public float rotation
        {
            get => transform.eulerAngles.z;
            set { var e = transform.eulerAngles; transform.eulerAngles = new Vector3(e.x, e.y, value); }
        }

        /// <summary>
        /// Unity applies MovePosition during the next physics update; here the transform moves at
        /// once.
        /// </summary>
        public void MovePosition(Vector2 p) => position = p;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse)
            {
                velocity += force / mass;
            }
            else
            {
                m_force += force;
            }
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse)
            {
                // Unity divides by the body's rotational inertia; this stub divides by mass, and
                // the same holds for Force-mode torque in Step.
                angularVelocity += torque / mass * Mathf.Rad2Deg;
            }
            else
            {
                m_torque += torque;
            }
        }

        public void Sleep() { velocity = Vector2.zero; angularVelocity = 0; }

        // One step of Physics2D.Simulate: forces, gravity and damping, then position and rotation.
        internal void Step(float dt)
        {
            if (!simulated || m_bodyType == RigidbodyType2D.Static)
            {
                return;
            }
            if (m_bodyType == RigidbodyType2D.Dynamic)
            {
                velocity += (Physics2D.gravity * gravityScale + m_force / mass) * dt;
                angularVelocity += m_torque / mass * Mathf.Rad2Deg * dt;
                velocity *= 1f / (1f + dt * drag);
                angularVelocity *= 1f / (1f + dt * angularDrag);
            }
            m_force = Vector2.zero;
            m_torque = 0;
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) velocity.x = 0;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) velocity.y = 0;
            if ((constraints & RigidbodyConstraints2D.FreezeRotation) != 0) angularVelocity = 0;
            if (velocity != Vector2.zero)
            {
                position += velocity * dt;
            }
            if (angularVelocity != 0)
            {
                transform.rotation = Quaternion.AngleAxis(angularVelocity * dt, Vector3.forward) * transform.rotation;
            }
        }
    }
}
