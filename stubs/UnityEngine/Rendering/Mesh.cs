// Stand-in for Unity's UnityEngine.Mesh: holds its vertices and triangles; bounds are computed from the vertices.
using System;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];

        public Mesh() { }

        internal Mesh(Mesh source)
        {
            name = source.name + " Instance";
            m_Vertices = (Vector3[])source.m_Vertices.Clone();
            triangles = (int[])source.triangles.Clone();
            bounds = source.bounds;
        }

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        }

        /// <summary>
        /// Unity copies this array both ways and recalculates bounds on assignment; here the array
        /// itself is kept, and bounds stay as they were.
        /// </summary>
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (Vector3 v in m_Vertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        // Nothing is lit, so normals are not kept.
        public void RecalculateNormals() { }
    }
}
