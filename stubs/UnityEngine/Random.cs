// Stand-in for Unity's UnityEngine.Random: a seeded, repeatable generator (xorshift128 as Unity uses) with Unity's helpers.
using System;

namespace UnityEngine
{
    /// <summary>
    /// All helpers draw from one shared xorshift state, which InitState seeds.
    /// </summary>
    public sealed class Random
    {
        struct State
        {
            internal uint s0, s1, s2, s3;
        }

        static State s_State;

        /// <summary>
        /// Seeding with 0 when the type loads makes each run repeat the same sequence, whereas
        /// Unity seeds its generator from the time at startup.
        /// </summary>
        static Random() { InitState(0); }

        public static void InitState(int seed)
        {
            uint s = (uint)seed;
            s_State.s0 = s;
            s_State.s1 = s * 1812433253u + 1u;
            s_State.s2 = s_State.s1 * 1812433253u + 1u;
            s_State.s3 = s_State.s2 * 1812433253u + 1u;
        }

        static uint Next()
        {
            uint t = s_State.s0 ^ (s_State.s0 << 11);
            s_State.s0 = s_State.s1;
            s_State.s1 = s_State.s2;
            s_State.s2 = s_State.s3;
            s_State.s3 = s_State.s3 ^ (s_State.s3 >> 19) ^ t ^ (t >> 8);
            return s_State.s3;
        }

        public static float value { get { return (Next() & 0x7FFFFF) / 8388607f; } }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (max < min) { int r = (int)(Next() % (uint)(min - max)); return min - r; }
            return min + (int)(Next() % (uint)(max - min));
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 d = onUnitSphere;
                return d * (float)Math.Pow(value, 1.0 / 3.0);
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float a = Range(0f, 2f * Mathf.PI);
                float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3(r * (float)Math.Cos(a), r * (float)Math.Sin(a), z);
            }
        }

        public static Quaternion rotation
        {
            get
            {
                float u1 = value, u2 = value, u3 = value;
                float a = (float)Math.Sqrt(1f - u1), b = (float)Math.Sqrt(u1);
                return new Quaternion(a * (float)Math.Sin(2 * Math.PI * u2), a * (float)Math.Cos(2 * Math.PI * u2), b * (float)Math.Sin(2 * Math.PI * u3), b * (float)Math.Cos(2 * Math.PI * u3));
            }
        }
    }
}
