// Stand-in for Unity's UnityEngine.ParticleSystem, its modules, MinMaxCurve/MinMaxGradient, ParticleSystemRenderer and ParticleCollisionEvent: settings are held (modules are handles onto the system, as in Unity); Play/Stop/Pause/Emit keep state; emitted particles stay where emitted and die when their lifetime is over; with its collision module's messages on, an emitting system tells what its emission reaches (ParticleCollisions.cs).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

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
        MinMaxCurve m_VelX = 0f;
        bool m_ForceEnabled;
        internal bool m_CollisionEnabled;
        internal bool m_SendCollisionMessages;

        // ---- state ----
        bool m_Playing;
        bool m_Paused;
        float m_PlayStartedAt;
        float m_PausedAt;
        List<Particle> m_Live = new List<Particle>();
        List<float> m_BornAt = new List<float>();

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }
        public ForceOverLifetimeModule forceOverLifetime { get { return new ForceOverLifetimeModule(this); } }
        public CollisionModule collision { get { return new CollisionModule(this); } }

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
                else if (!ps.isPlaying) ps.m_PlayStartedAt = Time.time;
                ps.m_Playing = true;
                ps.m_Paused = false;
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
                ps.m_BornAt.Clear();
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
        void Prune()
        {
            for (int i = m_Live.Count - 1; i >= 0; i--)
            {
                if (Time.time - m_BornAt[i] >= m_Live[i].startLifetime)
                {
                    m_Live.RemoveAt(i);
                    m_BornAt.RemoveAt(i);
                }
            }
        }

        public int particleCount
        {
            get { Prune(); return m_Live.Count; }
        }

        public void Emit(int count)
        {
            Prune();
            Vector3 at = transform != null ? transform.position : Vector3.zero;
            for (int i = 0; i < count && m_Live.Count < m_MaxParticles; i++)
            {
                Particle p = new Particle();
                p.position = at;
                p.startLifetime = m_StartLifetime.constantMax;
                p.remainingLifetime = p.startLifetime;
                m_Live.Add(p);
                m_BornAt.Add(Time.time);
            }
        }

        public int GetParticles(Particle[] particles)
        {
            Prune();
            if (particles == null) return 0;
            int n = Math.Min(particles.Length, m_Live.Count);
            for (int i = 0; i < n; i++)
            {
                Particle p = m_Live[i];
                p.remainingLifetime = p.startLifetime - (Time.time - m_BornAt[i]);
                particles[i] = p;
            }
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
