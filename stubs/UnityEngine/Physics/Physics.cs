// Stand-in for Unity's UnityEngine.Physics: gravity and ignored collider pairs are held; rays and the sphere cast along a Ray hit collider boxes, and an overlap sphere finds the boxes it touches (SightCast.cs); every other query (lines, other sphere casts, box casts) finds no hit.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        const float Inf = float.PositiveInfinity;
        const int Def = DefaultRaycastLayers;
        const QueryTriggerInteraction Q = QueryTriggerInteraction.UseGlobal;

        static readonly HashSet<long> s_IgnoredPairs = new HashSet<long>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        static long PairKey(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            if (x > y) { int t = x; x = y; y = t; }
            return ((long)x << 32) ^ (uint)y;
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2) { IgnoreCollision(collider1, collider2, true); }
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
        {
            if (collider1 == null || collider2 == null) return;
            long key = PairKey(collider1, collider2);
            if (ignore) s_IgnoredPairs.Add(key); else s_IgnoredPairs.Remove(key);
        }

        static bool Miss(out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }

        // ---- rays ----
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Inf, int layerMask = Def, QueryTriggerInteraction queryTriggerInteraction = Q) { RaycastHit hitInfo; return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = Def, QueryTriggerInteraction queryTriggerInteraction = Q) { return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction); }
        public static bool Raycast(Ray ray, float maxDistance = Inf, int layerMask = Def, QueryTriggerInteraction queryTriggerInteraction = Q) { RaycastHit hitInfo; return Raycast(ray, out hitInfo, maxDistance, layerMask, queryTriggerInteraction); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = Def, QueryTriggerInteraction queryTriggerInteraction = Q) { return SightCast.SphereCast(ray, 0f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction); }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Inf, int layerMask = Def, QueryTriggerInteraction queryTriggerInteraction = Q) { return new RaycastHit[0]; }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Inf, int layerMask = Def, QueryTriggerInteraction queryTriggerInteraction = Q) { return new RaycastHit[0]; }

        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = Inf, int layerMask = Def, QueryTriggerInteraction queryTriggerInteraction = Q) { return 0; }
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = Inf, int layerMask = Def, QueryTriggerInteraction queryTriggerInteraction = Q) { return 0; }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = Def, QueryTriggerInteraction queryTriggerInteraction = Q) { return false; }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = Def, QueryTriggerInteraction queryTriggerInteraction = Q) { return Miss(out hitInfo); }

        // ---- sphere casts ----
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = Def, QueryTriggerInteraction queryTriggerInteraction = Q) { return Miss(out hitInfo); }
        public static bool SphereCast(Ray ray, float radius, float maxDistance = Inf, int layerMask = Def, QueryTriggerInteraction queryTriggerInteraction = Q) { return false; }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = Def, QueryTriggerInteraction queryTriggerInteraction = Q) { return SightCast.SphereCast(ray, radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction); }

        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = Inf, int layerMask = Def, QueryTriggerInteraction queryTriggerInteraction = Q) { return 0; }
        public static int SphereCastNonAlloc(Ray ray, float radius, RaycastHit[] results, float maxDistance = Inf, int layerMask = Def, QueryTriggerInteraction queryTriggerInteraction = Q) { return 0; }

        // ---- box casts ----
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance = Inf, int layerMask = Def, QueryTriggerInteraction queryTriggerInteraction = Q) { return false; }
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance = Inf, int layerMask = Def, QueryTriggerInteraction queryTriggerInteraction = Q) { return Miss(out hitInfo); }
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo) { return Miss(out hitInfo); }

        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance = Inf, int layerMask = Def, QueryTriggerInteraction queryTriggerInteraction = Q) { return new RaycastHit[0]; }
        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction) { return new RaycastHit[0]; }

        // ---- overlaps ----
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = Q) { return SightCast.OverlapSphere(position, radius, layerMask, queryTriggerInteraction); }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = Def, QueryTriggerInteraction queryTriggerInteraction = Q) { return false; }
    }
}
