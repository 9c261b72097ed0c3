// Stand-in for Unity's UnityEngine.Rigidbody and its enums: holds the values set on it; forces change the velocity it holds, and the physics step (Simulation.cs) moves it; a force or a velocity other than zero wakes it.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2, ContinuousSpeculative = 3 }


    public class Rigidbody : Component
    {
        bool m_Sleeping;
        internal Vector3 m_Velocity;

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; if (value != Vector3.zero) m_Sleeping = false; }
        }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float mass { get; set; } = 1f;
        public float maxAngularVelocity { get; set; } = 7f;
        public bool detectCollisions { get; set; } = true;
        /// <summary>
        /// Kept apart from constraints here, while Unity's setter also sets or clears the rotation
        /// flags in constraints.
        /// </summary>
        public bool freezeRotation { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public Vector3 centerOfMass { get; set; }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        /// <summary>
        /// The transform moves at once here, while Unity carries out the move in the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

        public void Sleep() { m_Sleeping = true; }
        public void WakeUp() { m_Sleeping = false; }
        public bool IsSleeping() { return m_Sleeping; }

        // Change of velocity a force makes over one physics step (torques are taken the same way, the mass standing for the inertia).
        static Vector3 Change(Vector3 force, ForceMode mode, float mass)
        {
            switch (mode)
            {
                case ForceMode.Impulse: return force / mass;
                case ForceMode.VelocityChange: return force;
                case ForceMode.Acceleration: return force * Time.fixedDeltaTime;
                default: return force * (Time.fixedDeltaTime / mass);
            }
        }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            // The velocity changes at once here, while Unity applies a force to the body only at
            // its next physics step, so velocity read just after this call differs from Unity.
            velocity += Change(force, mode, mass);
            m_Sleeping = false;
        }

        public void AddRelativeForce(Vector3 force) { AddRelativeForce(force, ForceMode.Force); }
        public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.TransformDirection(force), mode); }

        public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (isKinematic) return;
            angularVelocity += Change(torque, mode, mass);
            m_Sleeping = false;
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f, ForceMode.Force);
        }
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
        {
            AddExplosionForce(explosionForce, explosionPosition, explosionRadius, upwardsModifier, ForceMode.Force);
        }
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            Vector3 center = explosionPosition + Vector3.down * upwardsModifier;
            Vector3 offset = position - center;
            float distance = offset.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            Vector3 dir = distance > 0f ? offset / distance : Vector3.up;
            AddForce(dir * (explosionForce * falloff), mode);
        }
    }
}
