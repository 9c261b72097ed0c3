// Stand-in for Unity's UnityEngine.ParticleSystem, its modules, MinMaxCurve/MinMaxGradient, ParticleSystemRenderer and ParticleCollisionEvent: settings are held (modules are handles onto the system, as in Unity); Play/Stop/Pause/Emit keep state; once a frame, before LateUpdate (EngineLoop), each system that was played or emitted, of an active object and not paused, moves its particles by their velocity (no gravity: none of the game's systems sets a gravity modifier), lets those whose lifetime is over die, and while it emits makes new ones at its rate over time up to main.maxParticles: each leaves the system's position along its shape (a cone: within its radius across, at the start speed along its forward; a sphere: within its radius, outward at the start speed; particles move in the world, not with the system), drawn from the stand-in's own random numbers, not UnityEngine.Random's; with its collision module's messages on, an emitting system tells what its emission reaches (ParticleCollisions.cs).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public enum ParticleSystemShapeType { Sphere = 0, Cone = 4 }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constantMin { get; set; }
            public float constantMax { get; set; }

            public MinMaxCurve(float constant) : this()
            {
                constantMin = constant;
                constantMax = constant;
            }

            public float constant
            {
                get { return constantMax; }
                set { constantMax = value; constantMin = value; }
            }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) : this() { this.color = color; }

            public Color color { get; set; }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
        }

        public struct MainModule
        {
            readonly ParticleSystem m_PS;
            internal MainModule(ParticleSystem ps) { m_PS = ps; }

            public MinMaxCurve startSize { get { return m_PS.m_StartSize; } set { m_PS.m_StartSize = value; } }
            public MinMaxGradient startColor { get { return m_PS.m_StartColor; } set { m_PS.m_StartColor = value; } }
            public int maxParticles { get { return m_PS.m_MaxParticles; } set { m_PS.m_MaxParticles = value; } }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem m_PS;
            internal ShapeModule(ParticleSystem ps) { m_PS = ps; }

            public ParticleSystemShapeType shapeType { get { return m_PS.m_ShapeType; } set { m_PS.m_ShapeType = value; } }
            public float radius { get { return m_PS.m_ShapeRadius; } set { m_PS.m_ShapeRadius = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_PS;
            internal EmissionModule(ParticleSystem ps) { m_PS = ps; }

            public bool enabled { get { return m_PS.m_EmissionEnabled; } set { m_PS.m_EmissionEnabled = value; } }
        }

        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem m_PS;
            internal VelocityOverLifetimeModule(ParticleSystem ps) { m_PS = ps; }

            public MinMaxCurve x { get { return m_PS.m_VelX; } set { m_PS.m_VelX = value; } }
        }

        public struct ForceOverLifetimeModule
        {
            readonly ParticleSystem m_PS;
            internal ForceOverLifetimeModule(ParticleSystem ps) { m_PS = ps; }

            public bool enabled { get { return m_PS.m_ForceEnabled; } set { m_PS.m_ForceEnabled = value; } }
        }

        public struct CollisionModule
        {
            readonly ParticleSystem m_PS;
            internal CollisionModule(ParticleSystem ps) { m_PS = ps; }

            public bool enabled { get { return m_PS.m_CollisionEnabled; } set { m_PS.m_CollisionEnabled = value; } }
            public bool sendCollisionMessages { get { return m_PS.m_SendCollisionMessages; } set { m_PS.m_SendCollisionMessages = value; } }
        }

        // ---- settings (value fields, so a copy of the component carries its own) ----
        float m_Duration = 5f;
        bool m_Loop = true;
        MinMaxCurve m_StartLifetime = 5f;
        MinMaxCurve m_StartSize = 1f;
        MinMaxCurve m_StartSpeed = 5f;
        MinMaxGradient m_StartColor = Color.white;
        bool m_PlayOnAwake = true;
        int m_MaxParticles = 1000;
        bool m_EmissionEnabled = true;
        MinMaxCurve m_RateOverTime = 10f;
        ParticleSystemShapeType m_ShapeType = ParticleSystemShapeType.Cone;
        float m_ShapeRadius = 1f;
        MinMaxCurve m_VelX = 0f;
        bool m_ForceEnabled;
        internal bool m_CollisionEnabled;
        internal bool m_SendCollisionMessages;

        // ---- state ----
        bool m_Playing;
        bool m_Paused;
        float m_PlayStartedAt;
        float m_PausedAt;
        float m_ToEmit;
        // Until when the particles of the last Emit live: the collisions (ParticleCollisions.cs) count them as emission.
        internal float m_EmittedUntil;
        List<Particle> m_Live = new List<Particle>();
        List<Vector3> m_Velocity = new List<Vector3>();

        // The systems the step moves: each that was played or emitted, until it has stopped and its particles are gone.
        static readonly List<ParticleSystem> s_Stepped = new List<ParticleSystem>();
        static System.Random s_Random = new System.Random(0);

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }
        public ForceOverLifetimeModule forceOverLifetime { get { return new ForceOverLifetimeModule(this); } }
        public CollisionModule collision { get { return new CollisionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }

        // ---- the older direct settings ----
        public bool enableEmission { get { return m_EmissionEnabled; } set { m_EmissionEnabled = value; } }
        public float emissionRate { get { return m_RateOverTime.constant; } set { m_RateOverTime = value; } }
        public float startSize { get { return m_StartSize.constant; } set { m_StartSize = value; } }
        public float startLifetime { get { return m_StartLifetime.constant; } set { m_StartLifetime = value; } }
        public float startSpeed { get { return m_StartSpeed.constant; } set { m_StartSpeed = value; } }
        public Color startColor { get { return m_StartColor.color; } set { m_StartColor = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public float duration { get { return m_Duration; } }

        // ---- playing: a system that does not loop ends when its duration and its particles' lifetime are over ----
        float PlayedFor { get { return (m_Paused ? m_PausedAt : Time.time) - m_PlayStartedAt; } }

        public bool isPlaying
        {
            get
            {
                if (m_Playing && !m_Paused && !m_Loop && PlayedFor >= m_Duration + m_StartLifetime.constantMax) m_Playing = false;
                return m_Playing && !m_Paused;
            }
        }

        public bool isEmitting { get { return isPlaying && m_EmissionEnabled; } }

        ParticleSystem[] Targets(bool withChildren)
        {
            return withChildren && gameObject != null ? GetComponentsInChildren<ParticleSystem>() : new ParticleSystem[] { this };
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                if (ps.m_Paused) ps.m_PlayStartedAt += Time.time - ps.m_PausedAt;
                else if (!ps.isPlaying) { ps.m_PlayStartedAt = Time.time; ps.m_ToEmit = 0f; }
                ps.m_Playing = true;
                ps.m_Paused = false;
                ps.Stepped();
            }
        }

        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.m_Playing = false;
                ps.m_Paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.Clear(false);
            }
        }

        public void Clear() { Clear(true); }
        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.m_Live.Clear();
                ps.m_Velocity.Clear();
                ps.m_EmittedUntil = 0f;
            }
        }

        // Fast-forwards the system by t seconds and leaves it paused there.
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.m_Playing = true;
                ps.m_Paused = true;
                ps.m_PausedAt = Time.time;
                ps.m_PlayStartedAt = restart ? Time.time - t : ps.m_PlayStartedAt - t;
            }
        }

        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
                if (ps.isPlaying || ps.particleCount > 0) return true;
            return false;
        }

        // ---- particles ----
        public int particleCount
        {
            get { return m_Live.Count; }
        }

        public void Emit(int count)
        {
            if (count > 0 && m_Live.Count < m_MaxParticles) m_EmittedUntil = Time.time + m_StartLifetime.constantMax;
            for (int i = 0; i < count && m_Live.Count < m_MaxParticles; i++)
                Spawn();
            Stepped();
        }

        void Stepped()
        {
            if (!s_Stepped.Contains(this)) s_Stepped.Add(this);
        }

        static float Draw() { return (float)s_Random.NextDouble(); }

        // One particle, from the system's position along its shape.
        void Spawn()
        {
            Transform t = transform;
            Vector3 at = t != null ? t.position : Vector3.zero;
            Quaternion turn = t != null ? t.rotation : Quaternion.identity;
            float speed = m_StartSpeed.constantMax;
            Vector3 from, velocity;
            if (m_ShapeType == ParticleSystemShapeType.Cone)
            {
                float a = Draw() * 2f * Mathf.PI, r = m_ShapeRadius * Mathf.Sqrt(Draw());
                from = at + turn * new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), 0f);
                velocity = turn * Vector3.forward * speed;
            }
            else
            {
                float z = Draw() * 2f - 1f, a = Draw() * 2f * Mathf.PI, across = Mathf.Sqrt(1f - z * z);
                Vector3 d = new Vector3(across * Mathf.Cos(a), across * Mathf.Sin(a), z);
                from = at + d * (m_ShapeRadius * Draw());
                velocity = d * speed;
            }
            Particle p = new Particle();
            p.position = from;
            p.startLifetime = m_StartLifetime.constantMax;
            p.remainingLifetime = p.startLifetime;
            m_Live.Add(p);
            m_Velocity.Add(velocity);
        }

        // One frame of DT seconds for each system played or emitted (EngineLoop).
        internal static void StepAll(float dt)
        {
            for (int i = s_Stepped.Count - 1; i >= 0; i--)
            {
                ParticleSystem ps = s_Stepped[i];
                if (ps == null || (!ps.m_Playing && ps.m_Live.Count == 0)) { s_Stepped.RemoveAt(i); continue; }
                if (!ps.m_Paused && ps.gameObject.activeInHierarchy) ps.Step(dt);
            }
        }

        void Step(float dt)
        {
            for (int i = m_Live.Count - 1; i >= 0; i--)
            {
                Particle p = m_Live[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0f)
                {
                    m_Live.RemoveAt(i);
                    m_Velocity.RemoveAt(i);
                    continue;
                }
                p.position += m_Velocity[i] * dt;
                m_Live[i] = p;
            }
            // A system that does not loop emits for its duration.
            if (!isEmitting || (!m_Loop && PlayedFor >= m_Duration)) return;
            m_ToEmit += m_RateOverTime.constantMax * dt;
            for (; m_ToEmit >= 1f; m_ToEmit -= 1f)
                if (m_Live.Count < m_MaxParticles) Spawn();
        }

        internal static void ResetAll()
        {
            s_Stepped.Clear();
            s_Random = new System.Random(0);
        }

        public int GetParticles(Particle[] particles)
        {
            if (particles == null) return 0;
            int n = Math.Min(particles.Length, m_Live.Count);
            m_Live.CopyTo(0, particles, 0, n);
            return n;
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    // Collision messages carry no events here; the type is kept for the buffers scripts allocate.
    public struct ParticleCollisionEvent
    {
    }
}
