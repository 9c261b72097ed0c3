// Stand-in for Unity's UnityEngine.Collider and its shapes (Box, Sphere, Capsule, Mesh) and PhysicMaterial: hold the values set on them; bounds come from the shape and the transform, and the physics step (Simulation.cs) and the casts (SightCast.cs) take each collider as its bounds.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        PhysicMaterial m_Material;

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public PhysicMaterial sharedMaterial { get { return m_Material; } set { m_Material = value; } }

        // As in Unity, a collider without a material answers with a default one.
        public PhysicMaterial material
        {
            get { if (m_Material == null) m_Material = new PhysicMaterial("Default"); return m_Material; }
            set { m_Material = value; }
        }

        public Rigidbody attachedRigidbody
        {
            get { return gameObject != null ? gameObject.GetComponentInParent<Rigidbody>() : null; }
        }

        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.zero; } }

        // World-space box around the shape: its center and size taken through the transform's position and scale.
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                if (t == null) return new Bounds(LocalCenter, LocalSize);
                Vector3 s = t.lossyScale;
                Vector3 size = new Vector3(Mathf.Abs(LocalSize.x * s.x), Mathf.Abs(LocalSize.y * s.y), Mathf.Abs(LocalSize.z * s.z));
                return new Bounds(t.TransformPoint(LocalCenter), size);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return size; } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return Vector3.one * (radius * 2f); } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize
        {
            get
            {
                float d = radius * 2f;
                float h = Mathf.Max(height, d);
                return new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d);
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
        internal override Vector3 LocalCenter { get { return sharedMesh != null ? sharedMesh.bounds.center : Vector3.zero; } }
        internal override Vector3 LocalSize { get { return sharedMesh != null ? sharedMesh.bounds.size : Vector3.zero; } }
    }

    public class PhysicMaterial : Object
    {
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }

        // The friction a body resting on this material meets (Unity's default 0.6).
        public float dynamicFriction { get; set; } = 0.6f;
    }
}
