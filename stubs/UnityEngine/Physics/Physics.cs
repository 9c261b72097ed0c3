// Stand-in for Unity's UnityEngine.Physics: gravity (which the physics step, Simulation.cs, applies) and ignored collider pairs (which it keeps apart) are held; every cast and overlap goes through the one box cast (SightCast.cs): a ray is cast with no width, a line as a ray of its length, a sphere as a box of its radius, a box as a box of its half extents (unturned).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        const float Inf = float.PositiveInfinity;
        const int Def = -5;  // Unity's DefaultRaycastLayers: all but Ignore Raycast
        const int All = -1;

        static readonly HashSet<long> s_IgnoredPairs = new HashSet<long>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        internal static long PairKey(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            if (x > y) { int t = x; x = y; y = t; }
            return ((long)x << 32) ^ (uint)y;
        }

        internal static bool Ignored(Collider a, Collider b) { return s_IgnoredPairs.Count > 0 && s_IgnoredPairs.Contains(PairKey(a, b)); }

        public static void IgnoreCollision(Collider collider1, Collider collider2) { IgnoreCollision(collider1, collider2, true); }
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
        {
            if (collider1 == null || collider2 == null) return;
            long key = PairKey(collider1, collider2);
            if (ignore) s_IgnoredPairs.Add(key); else s_IgnoredPairs.Remove(key);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = Def) { return SightCast.Cast(origin, direction, Vector3.zero, out hitInfo, maxDistance, layerMask); }
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = Inf, int layerMask = Def) { return SightCast.Fill(ray.origin, ray.direction, Vector3.zero, results, maxDistance, layerMask); }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = Def) { RaycastHit hitInfo; return Linecast(start, end, out hitInfo, layerMask); }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = Def) { return SightCast.Cast(start, end - start, Vector3.zero, out hitInfo, (end - start).magnitude, layerMask); }

        /// <summary>
        /// This stub sweeps a box with half extents of the radius, so it can hit a collider near a
        /// corner of that box that Unity's swept sphere would miss.
        /// </summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = Def) { return SightCast.Cast(origin, direction, Vector3.one * radius, out hitInfo, maxDistance, layerMask); }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = Def) { return SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask); }
        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = Inf, int layerMask = Def) { return SightCast.Fill(origin, direction, Vector3.one * radius, results, maxDistance, layerMask); }

        /// <summary>
        /// The orientation argument is ignored in this stub, so the box is swept axis-aligned,
        /// unlike Unity, which turns the box by it.
        /// </summary>
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance = Inf, int layerMask = Def) { return SightCast.Cast(center, direction, halfExtents, out hitInfo, maxDistance, layerMask); }
        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance = Inf, int layerMask = Def) { return SightCast.All(center, direction, halfExtents, maxDistance, layerMask).ToArray(); }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = All) { return SightCast.OverlapSphere(position, radius, layerMask); }
    }
}
