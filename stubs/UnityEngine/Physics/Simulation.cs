// Stand-in for the physics step of Unity's engine, plain: colliders are their boxes (Collider.bounds), bodies do not turn them. Each fixed step (EngineLoop):
// - each awake, non-kinematic body of an active object that detects collisions takes gravity (useGravity), loses speed to drag and angularDrag, turns by its angular
//   velocity; one that has sunk into a collider (one grew, or it was set down into it) is pushed out along the axis it overlaps least; it moves by its
//   velocity, axis by axis (y first), stopping flush against each enabled non-trigger collider of another body or none that it would pass
//   into (one it already overlaps it may leave), and losing its speed along that axis; frozen axes (constraints) keep still;
// - a body stopped while moving along gravity rests on what stopped it: it loses speed across gravity at its collider's material's dynamicFriction times gravity
//   (Unity's default 0.6 when it has none), and its spin the same way twice over;
// - colliders touch when their boxes are within 0.01 of each other: OnCollisionEnter/OnCollisionExit (with the Collision) go to both sides as a non-kinematic body's
//   non-trigger collider comes to touch another's and as they part, OnCollisionStay each step between while a body of the two is awake; OnTriggerEnter/OnTriggerStay/OnTriggerExit go to both sides while a trigger's box overlaps
//   another collider's, where at least one of the two has a body (kinematic too, however it is moved). Each message goes to the collider's object and its body's.
//   A collider that is destroyed, disabled or on an inactive object leaves its pairs with no message, as in Unity; Physics.IgnoreCollision pairs never meet;
// - a body that rests on something (touches a box under it, as gravity goes), nearly still (speed and spin under 0.1) for half a second, falls asleep; a sleeping
//   body with nothing under it wakes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Simulation
    {
        const float Touch = 0.01f, Slack = 1e-4f, DefaultFriction = 0.6f, Still = 0.01f;
        const int StepsToSleep = 30;

        sealed class Shape
        {
            public Collider c;
            public Rigidbody body;
            public Bounds b;
        }

        sealed class Pair
        {
            public Shape a, b;   // a: a body's collider, or the trigger
            public bool trigger;
        }

        static Dictionary<long, Pair> s_Pairs = new Dictionary<long, Pair>();
        static readonly Dictionary<Rigidbody, int> s_StillSteps = new Dictionary<Rigidbody, int>();

        internal static void Reset()
        {
            s_Pairs.Clear();
            s_StillSteps.Clear();
        }

        internal static void Step(float dt)
        {
            var shapes = new List<Shape>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled)
                {
                    Rigidbody body = c.attachedRigidbody;
                    if (body == null || body.detectCollisions)
                        shapes.Add(new Shape { c = c, body = body, b = c.bounds });
                }
            var before = new Dictionary<Rigidbody, Vector3>();
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
                if (!rb.isKinematic && rb.detectCollisions)
                {
                    before[rb] = rb.velocity;
                    if (!rb.IsSleeping())
                        Move(rb, dt, shapes);
                }
            foreach (Shape s in shapes)
                s.b = s.c.bounds;

            Dictionary<long, Pair> now = Meetings(shapes);
            var resting = new HashSet<Rigidbody>();
            foreach (Pair p in now.Values)
                if (!p.trigger)
                {
                    if (On(p.a, p.b)) resting.Add(p.a.body);
                    if (p.b.body != null && On(p.b, p.a)) resting.Add(p.b.body);
                }
            foreach (Rigidbody rb in before.Keys)
                Settle(rb, resting.Contains(rb));

            var live = new HashSet<Collider>();
            foreach (Shape s in shapes)
                live.Add(s.c);
            foreach (KeyValuePair<long, Pair> e in s_Pairs)
                if (!now.ContainsKey(e.Key) && live.Contains(e.Value.a.c) && live.Contains(e.Value.b.c))
                    Tell(e.Value, "Exit", before);
            foreach (KeyValuePair<long, Pair> e in now)
                if (!s_Pairs.ContainsKey(e.Key))
                    Tell(e.Value, "Enter", before);
                else if (e.Value.trigger || !e.Value.a.body.IsSleeping() || (e.Value.b.body != null && !e.Value.b.body.IsSleeping()))
                    Tell(e.Value, "Stay", before);
            s_Pairs = now;
        }

        static void Move(Rigidbody rb, float dt, List<Shape> shapes)
        {
            Vector3 g = Physics.gravity;
            Vector3 v = rb.m_Velocity, w = rb.angularVelocity;
            if (rb.useGravity)
                v += g * dt;
            v *= Mathf.Clamp01(1f - rb.drag * dt);
            w *= Mathf.Clamp01(1f - rb.angularDrag * dt);
            for (int i = 0; i < 3; i++)
                if (((int)rb.constraints & (2 << i)) != 0)
                    v[i] = 0f;

            var own = shapes.FindAll(s => s.body == rb && !s.c.isTrigger);
            // What the body may reach this step: the colliders near the boxes of its own, swept by its velocity.
            List<Shape> near = new List<Shape>();
            if (own.Count > 0)
            {
                Bounds reach = own[0].b;
                foreach (Shape s in own)
                    reach.Encapsulate(s.b);
                reach.extents += new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)) * dt;
                near = shapes.FindAll(o => o.body != rb && !o.c.isTrigger && Overlap(reach, o.b, Touch));
            }
            Vector3 offset = Vector3.zero;
            bool resting = false;
            // Out of what it has sunk into (a collider that grew, a body set down into the ground): pushed out along the axis it overlaps least.
            foreach (Shape s in own)
                foreach (Shape o in near)
                {
                    Bounds a = Moved(s.b, offset);
                    if (!Overlap(a, o.b, -Slack) || Physics.Ignored(s.c, o.c)) continue;
                    int k = 0;
                    float depth = float.PositiveInfinity, sign = 1f;
                    for (int i = 0; i < 3; i++)
                    {
                        float up = o.b.max[i] - a.min[i], down = a.max[i] - o.b.min[i];
                        if (Mathf.Min(up, down) < depth) { depth = Mathf.Min(up, down); k = i; sign = up < down ? 1f : -1f; }
                    }
                    offset += Axis(k, sign * depth);
                    if (v[k] * sign < 0f) v[k] = 0f;
                }
            foreach (int i in new[] { 1, 0, 2 })
            {
                float d = v[i] * dt;
                if (d == 0f) continue;
                bool stopped = false;
                foreach (Shape s in own)
                    foreach (Shape o in near)
                    {
                        Bounds a = Moved(s.b, offset), moved = Moved(a, Axis(i, d));
                        if (!Overlap(moved, o.b, -Slack) || Overlap(a, o.b, -Slack) || Physics.Ignored(s.c, o.c)) continue;
                        float gap = d > 0f ? o.b.min[i] - a.max[i] : o.b.max[i] - a.min[i];
                        d = d > 0f ? Mathf.Clamp(gap, 0f, d) : Mathf.Clamp(gap, d, 0f);
                        stopped = true;
                    }
                offset += Axis(i, d);
                if (stopped)
                {
                    resting |= g[i] != 0f && Mathf.Sign(v[i]) == Mathf.Sign(g[i]);
                    v[i] = 0f;
                }
            }

            if (resting)
            {
                PhysicMaterial m = own.Count > 0 ? own[0].c.sharedMaterial : null;
                float slow = (m != null ? m.dynamicFriction : DefaultFriction) * g.magnitude * dt;
                Vector3 along = g * (Vector3.Dot(v, g) / g.sqrMagnitude), across = v - along;
                v = along + Vector3.MoveTowards(across, Vector3.zero, slow);
                w = Vector3.MoveTowards(w, Vector3.zero, slow * 2f);
            }
            foreach (Shape s in own)
                s.b = Moved(s.b, offset);
            if (offset != Vector3.zero)
                rb.position += offset;
            if (w != Vector3.zero && !rb.freezeRotation && ((int)rb.constraints & (int)RigidbodyConstraints.FreezeRotation) == 0)
                rb.rotation = Quaternion.AngleAxis(w.magnitude * Mathf.Rad2Deg * dt, w) * rb.rotation;
            rb.m_Velocity = v;
            rb.angularVelocity = w;
        }

        // Which pairs of colliders meet now: each non-kinematic body's solid colliders with the solid colliders they touch, each trigger with what it overlaps.
        static Dictionary<long, Pair> Meetings(List<Shape> shapes)
        {
            var now = new Dictionary<long, Pair>();
            foreach (Shape a in shapes)
            {
                bool solid = !a.c.isTrigger && a.body != null && !a.body.isKinematic;
                if (!solid && !a.c.isTrigger) continue;
                foreach (Shape b in shapes)
                {
                    bool trigger = a.c.isTrigger;
                    if (b == a || (b.body != null && b.body == a.body) || (trigger ? a.body == null && b.body == null : b.c.isTrigger)) continue;
                    if (Overlap(a.b, b.b, trigger ? 0f : Touch) && !Physics.Ignored(a.c, b.c))
                    {
                        long key = Physics.PairKey(a.c, b.c);
                        if (!now.ContainsKey(key))
                            now[key] = new Pair { a = a, b = b, trigger = trigger };
                    }
                }
            }
            return now;
        }

        // Whether A rests on B: B's box is under A's, as gravity goes (in zero gravity, touching is enough).
        static bool On(Shape a, Shape b)
        {
            Vector3 g = Physics.gravity;
            int k = Mathf.Abs(g.x) > Mathf.Abs(g.y) ? (Mathf.Abs(g.x) > Mathf.Abs(g.z) ? 0 : 2) : (Mathf.Abs(g.y) > Mathf.Abs(g.z) ? 1 : 2);
            return g[k] < 0f ? b.b.max[k] <= a.b.min[k] + Touch : g[k] == 0f || b.b.min[k] >= a.b.max[k] - Touch;
        }

        static void Settle(Rigidbody rb, bool resting)
        {
            if (rb.IsSleeping())
            {
                if (!resting) rb.WakeUp();
                return;
            }
            int n;
            s_StillSteps.TryGetValue(rb, out n);
            n = resting && rb.m_Velocity.sqrMagnitude < Still && rb.angularVelocity.sqrMagnitude < Still ? n + 1 : 0;
            s_StillSteps[rb] = n;
            if (n >= StepsToSleep)
            {
                rb.m_Velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
                rb.Sleep();
                s_StillSteps[rb] = 0;
            }
        }

        // OnCollisionWHEN or OnTriggerWHEN to both sides of the pair.
        static void Tell(Pair p, string when, Dictionary<Rigidbody, Vector3> before)
        {
            if (p.trigger)
            {
                Send(p.a, "OnTrigger" + when, p.b.c);
                Send(p.b, "OnTrigger" + when, p.a.c);
                return;
            }
            Vector3 va = Velocity(p.a.body, before), vb = Velocity(p.b.body, before);
            Send(p.a, "OnCollision" + when, Collide(p.a, p.b, va - vb));
            Send(p.b, "OnCollision" + when, Collide(p.b, p.a, vb - va));
        }

        static Vector3 Velocity(Rigidbody rb, Dictionary<Rigidbody, Vector3> before)
        {
            Vector3 v;
            return rb != null && before.TryGetValue(rb, out v) ? v : Vector3.zero;
        }

        // The Collision THIS's side hears of: the other collider, the relative velocity, one contact at the point of OTHER's box nearest THIS's center.
        static Collision Collide(Shape self, Shape other, Vector3 relative)
        {
            Vector3 point = Vector3.Max(other.b.min, Vector3.Min(other.b.max, self.b.center));
            Vector3 normal = self.b.center - point;
            ContactPoint cp = new ContactPoint { point = point, normal = normal == Vector3.zero ? Vector3.up : normal.normalized, thisCollider = self.c, otherCollider = other.c };
            return new Collision { collider = other.c, relativeVelocity = relative, contacts = new ContactPoint[] { cp } };
        }

        static void Send(Shape s, string message, object arg)
        {
            EngineCore.SendMessageTo(s.c.gameObject, message, arg);
            if (s.body != null && s.body.gameObject != s.c.gameObject)
                EngineCore.SendMessageTo(s.body.gameObject, message, arg);
        }

        // Whether the boxes overlap by more than -MARGIN on every axis (a positive margin counts boxes that near apart).
        static bool Overlap(Bounds a, Bounds b, float margin)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            for (int i = 0; i < 3; i++)
                if (amin[i] >= bmax[i] + margin || bmin[i] >= amax[i] + margin)
                    return false;
            return true;
        }

        static Bounds Moved(Bounds b, Vector3 by)
        {
            return new Bounds(b.center + by, b.size);
        }

        static Vector3 Axis(int i, float d)
        {
            Vector3 v = Vector3.zero;
            v[i] = d;
            return v;
        }
    }
}
