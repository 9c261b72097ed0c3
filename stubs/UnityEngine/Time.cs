// Stand-in for Unity's UnityEngine.Time: a fixed 1/60 s per frame clock advanced by EngineLoop, so runs repeat exactly.
namespace UnityEngine
{
    public sealed class Time
    {
        public const float FrameSeconds = 1f / 60f;
        internal static double s_Time;
        internal static double s_FixedTime;
        internal static bool s_InFixedStep;
        static float s_TimeScale = 1f;

        public static float time { get { return s_InFixedStep ? (float)s_FixedTime : (float)s_Time; } }
        /// <summary>
        /// Outside a fixed step this is always 1/60 s times timeScale, or 0 on frame 0, where Unity
        /// measures the real time between frames.
        /// </summary>
        public static float deltaTime { get { return s_InFixedStep ? fixedDeltaTime : (Time.frameCount == 0 ? 0f : FrameSeconds * s_TimeScale); } }
        public static float fixedDeltaTime { get; set; } = FrameSeconds;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float maximumParticleDeltaTime { get; set; } = 0.03f;
        public static int frameCount { get; internal set; }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        internal static void Reset()
        {
            s_Time = 0; s_FixedTime = 0;
            s_InFixedStep = false; s_TimeScale = 1f; frameCount = 0; fixedDeltaTime = FrameSeconds;
        }
    }
}
