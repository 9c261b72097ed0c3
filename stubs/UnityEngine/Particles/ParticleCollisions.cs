// Stand-in for the particle collisions of Unity's engine, plain (by the reach of the emission, not by each particle): once a frame, after LateUpdate (EngineLoop), each emitting particle system (or one whose last Emit's particles live) of an
// active object whose collision module is enabled with collision messages on casts its emission along its forward, over the distance its start speed and lifetime
// carry a particle, as a box of its start size (the one box cast, SightCast.cs); the nearest solid collider it reaches (particles pass through triggers) hears
// OnParticleCollision with the system's GameObject, and the system's own scripts hear it with the object hit: once a frame while the emission reaches it, as in Unity.
namespace UnityEngine
{
    internal static class ParticleCollisions
    {
        internal static void Step()
        {
            foreach (ParticleSystem ps in Object.FindObjectsOfType<ParticleSystem>())
            {
                if (!ps.m_CollisionEnabled || !ps.m_SendCollisionMessages || (!ps.isEmitting && Time.time >= ps.m_EmittedUntil)) continue;
                Transform t = ps.transform;
                RaycastHit nearest = new RaycastHit();
                foreach (RaycastHit h in SightCast.All(t.position, t.forward, Vector3.one * (ps.startSize * 0.5f), ps.startSpeed * ps.startLifetime, -1))
                    if (!h.collider.isTrigger && (nearest.collider == null || h.distance < nearest.distance))
                        nearest = h;
                if (nearest.collider == null) continue;
                GameObject hit = nearest.collider.gameObject;
                EngineCore.SendMessageTo(hit, "OnParticleCollision", ps.gameObject);
                EngineCore.SendMessageTo(ps.gameObject, "OnParticleCollision", hit);
            }
        }
    }
}
