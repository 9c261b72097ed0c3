// Stand-in for the casts of Unity's UnityEngine.Physics (rays, lines, sphere and box casts, each with its -All/-NonAlloc form) and overlap spheres: every cast is one box cast, a ray swept with a box of half extents GROW (0 for a ray, the radius for a sphere); it hits each enabled collider of an active object on the mask (triggers too, as Unity's queries hit them by default) whose box, grown by GROW, the ray enters within the distance, the -All and -NonAlloc forms in no set order, as in Unity; as in Unity, a collider the cast starts inside is not hit. An overlap sphere finds each such collider whose box it touches.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class SightCast
    {
        // The nearest hit, or false.
        internal static bool Cast(Vector3 origin, Vector3 direction, Vector3 grow, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (RaycastHit h in All(origin, direction, grow, maxDistance, layerMask))
                if (!found || h.distance <= hitInfo.distance)
                {
                    hitInfo = h;
                    found = true;
                }
            return found;
        }

        // The NonAlloc forms: as many hits as RESULTS holds; gives their number.
        internal static int Fill(Vector3 origin, Vector3 direction, Vector3 grow, RaycastHit[] results, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = All(origin, direction, grow, maxDistance, layerMask);
            int n = Math.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, n);
            return n;
        }

        internal static List<RaycastHit> All(Vector3 origin, Vector3 direction, Vector3 grow, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            Ray ray = new Ray(origin, direction);
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                Bounds b = c.bounds;
                b.extents += grow;
                if (b.Contains(ray.origin))
                    continue;
                float t;
                Vector3 normal;
                if (Enter(ray, b, out t, out normal) && t <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = t, point = ray.GetPoint(t), normal = normal });
            }
            return hits;
        }

        internal static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            var found = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0
                    && (Vector3.Max(c.bounds.min, Vector3.Min(c.bounds.max, position)) - position).sqrMagnitude <= radius * radius)
                    found.Add(c);
            return found.ToArray();
        }

        // Slab test: the distance at which the ray enters the box, and the normal of the face it enters by.
        static bool Enter(Ray ray, Bounds b, out float enter, out Vector3 normal)
        {
            enter = 0f;
            normal = Vector3.zero;
            float exit = float.PositiveInfinity;
            Vector3 min = b.min, max = b.max, o = ray.origin, d = ray.direction;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-6f)
                {
                    if (o[i] < min[i] || o[i] > max[i])
                        return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                float sign = -1f;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; sign = 1f; }
                if (t1 > enter)
                {
                    enter = t1;
                    normal = Vector3.zero;
                    normal[i] = sign;
                }
                exit = Math.Min(exit, t2);
                if (enter > exit)
                    return false;
            }
            return true;
        }
    }
}
