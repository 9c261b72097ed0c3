// Stand-in for Unity's UnityEngine.Mesh: a blank mesh that holds its bounds.
using System;

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Mesh() { }

        internal Mesh(Mesh source)
        {
            name = source.name + " Instance";
            bounds = source.bounds;
        }

        public Bounds bounds { get; set; }
    }
}
