// Stand-in for Unity's rays and sphere casts along a Ray (Physics.Raycast, Physics.SphereCast(Ray, radius, out hit, ...)) and overlap spheres: a cast hits the nearest enabled collider of an active object on the mask whose box, grown by the radius, the ray enters within the distance; as in Unity, a collider the cast starts inside is not hit. An overlap sphere finds each such collider whose box it touches.
using System;

namespace UnityEngine
{
    internal static class SightCast
    {
        internal static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            float best = maxDistance;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                if (c.isTrigger && query == QueryTriggerInteraction.Ignore)
                    continue;
                Bounds b = c.bounds;
                b.extents += Vector3.one * radius;
                if (b.Contains(ray.origin))
                    continue;
                float t;
                Vector3 normal;
                if (Enter(ray, b, out t, out normal) && t <= best)
                {
                    best = t;
                    found = true;
                    hitInfo = new RaycastHit { collider = c, distance = t, point = ray.GetPoint(t), normal = normal };
                }
            }
            return found;
        }

        internal static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction query)
        {
            var found = new System.Collections.Generic.List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && !(c.isTrigger && query == QueryTriggerInteraction.Ignore)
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
