// Stand-in for Unity's UnityEngine.Collision, ContactPoint and RaycastHit: plain records of a contact or a hit, filled by the physics step (Simulation.cs) and the casts (SightCast.cs).
using System;

namespace UnityEngine
{
    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Collider thisCollider { get; set; }
        public Collider otherCollider { get; set; }
    }

    public class Collision
    {
        public Collision() { contacts = new ContactPoint[0]; }

        public Collider collider { get; set; }
        public Vector3 relativeVelocity { get; set; }
        public ContactPoint[] contacts { get; set; }

        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        // As in Unity: the transform of the body the collider belongs to, else the collider's own.
        public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null; } }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }

        // As in Unity: the transform of the body the collider belongs to, else the collider's own.
        public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }
}
