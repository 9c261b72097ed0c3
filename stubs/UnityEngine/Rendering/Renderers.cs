// Stand-in for Unity's UnityEngine.Renderer family (MeshRenderer, SkinnedMeshRenderer, LineRenderer, TrailRenderer) and MeshFilter: hold materials, meshes and flags; nothing is drawn.
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Shared = new Material[0];
        int m_InstancedBy;   // id of the renderer that made its own copies (a clone of this renderer has another id)

        bool m_Instanced
        {
            get { return m_InstancedBy == GetInstanceID(); }
            set { m_InstancedBy = value ? GetInstanceID() : 0; }
        }

        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public bool castShadows
        {
            get { return shadowCastingMode != ShadowCastingMode.Off; }
            set { shadowCastingMode = value ? ShadowCastingMode.On : ShadowCastingMode.Off; }
        }

        public Material sharedMaterial
        {
            get { return m_Shared.Length > 0 ? m_Shared[0] : null; }
            set
            {
                if (m_Shared.Length == 0) m_Shared = new Material[1];
                m_Shared[0] = value;
                m_Instanced = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Shared.Clone(); }
            set { m_Shared = value != null ? (Material[])value.Clone() : new Material[0]; m_Instanced = false; }
        }

        // As in Unity, reading material(s) gives this renderer its own copies of the shared materials, made once.
        void Instance()
        {
            if (m_Instanced) return;
            if (m_Shared.Length == 0) m_Shared = new Material[] { null };
            for (int i = 0; i < m_Shared.Length; i++)
                m_Shared[i] = m_Shared[i] != null ? new Material(m_Shared[i]) : new Material();
            m_Instanced = true;
        }

        public Material material
        {
            get { Instance(); return m_Shared[0]; }
            set { sharedMaterial = value; m_Instanced = true; }
        }

        public Material[] materials
        {
            get { Instance(); return (Material[])m_Shared.Clone(); }
            set { sharedMaterials = value; m_Instanced = true; }
        }

        // World-space box: the mesh's bounds (empty without a mesh) through the transform's position and scale.
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds();
                Transform t = transform;
                if (t == null) return local;
                Vector3 s = t.lossyScale;
                Vector3 size = new Vector3(Mathf.Abs(local.size.x * s.x), Mathf.Abs(local.size.y * s.y), Mathf.Abs(local.size.z * s.z));
                return new Bounds(t.TransformPoint(local.center), size);
            }
        }

        internal virtual Bounds LocalBounds()
        {
            MeshFilter filter = gameObject != null ? gameObject.GetComponent<MeshFilter>() : null;
            if (filter != null && filter.sharedMesh != null) return filter.sharedMesh.bounds;
            return new Bounds(Vector3.zero, Vector3.zero);
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }

        internal override Bounds LocalBounds()
        {
            return sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
        }
    }

    public class MeshFilter : Component
    {
        Mesh m_Mesh;
        int m_InstancedBy;   // id of the filter that made its own copy (a clone of this filter has another id)

        bool m_Instanced
        {
            get { return m_InstancedBy == GetInstanceID(); }
            set { m_InstancedBy = value ? GetInstanceID() : 0; }
        }

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; m_Instanced = false; }
        }

        // As in Unity, reading mesh gives this filter its own copy of the shared mesh, made once.
        public Mesh mesh
        {
            get
            {
                if (!m_Instanced)
                {
                    m_Mesh = m_Mesh != null ? new Mesh(m_Mesh) : new Mesh();
                    m_Instanced = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Instanced = true; }
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= m_Positions.Length) Array.Resize(ref m_Positions, index + 1);
            m_Positions[index] = position;
        }
    }

    public class TrailRenderer : Renderer
    {
    }
}
