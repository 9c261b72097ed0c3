// Stand-in for Unity's player loop (stand-in-only host API): Step runs one frame (its physics step is Simulation.Step: gravity, collisions and triggers; before LateUpdate
// the animators play (Animator.StepAll: their states' events) and the particle systems step (ParticleSystem.StepAll); after LateUpdate,
// ParticleCollisions.Step and Visibility.Step send the particle collision and visibility messages), Run runs frames until Application.Quit, Reset clears the engine.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static double s_FixedAccumulator;

        /// True while Step is running a frame.
        internal static bool InFrame { get; private set; }

        /// Runs one frame: Start, FixedUpdate, Update, coroutines, the animators, particles, LateUpdate, particle collisions and visibility, end-of-frame coroutines, then destroys and scene loads.
        public static void Step()
        {
            if (InFrame) return;
            InFrame = true;
            try
            {
                Time.frameCount++;
                float scaled = Time.FrameSeconds * Time.timeScale;
                Time.s_Time += scaled;

                EngineCore.RunPendingStarts();

                s_FixedAccumulator += scaled;
                float fdt = Time.fixedDeltaTime > 0f ? Time.fixedDeltaTime : Time.FrameSeconds;
                int steps = 0;
                while (s_FixedAccumulator >= fdt - 1e-6 && steps < 8)
                {
                    s_FixedAccumulator -= fdt;
                    steps++;
                    Time.s_FixedTime += fdt;
                    Time.s_InFixedStep = true;
                    try
                    {
                        EngineCore.RunPhase(EngineCore.Phase.FixedUpdate);
                        Simulation.Step(fdt);
                        Coroutines.RunFixedPass();
                    }
                    finally
                    {
                        Time.s_InFixedStep = false;
                    }
                }
                if (s_FixedAccumulator > fdt) s_FixedAccumulator = 0;

                EngineCore.RunPendingStarts();
                EngineCore.RunPhase(EngineCore.Phase.Update);
                Coroutines.RunUpdatePass();
                Animator.StepAll();
                ParticleSystem.StepAll(scaled);
                EngineCore.RunPhase(EngineCore.Phase.LateUpdate);
                ParticleCollisions.Step();
                Visibility.Step();
                Coroutines.RunEndOfFramePass();
                EngineCore.ProcessDestroys();
                // What a new scene's Awake destroys goes at the end of its first frame, after the Starts, as in Unity.
                SceneManager.ProcessPending();
            }
            finally
            {
                InFrame = false;
            }
        }

        /// Steps frames until Application.Quit() was called or maxFrames were run; on a quit, calls OnApplicationQuit and saves PlayerPrefs as Unity does. Returns the number of frames run.
        public static int Run(int maxFrames)
        {
            int n = 0;
            while (n < maxFrames && !Application.QuitRequested)
            {
                Step();
                n++;
            }
            if (Application.QuitRequested)
            {
                EngineCore.CallOnAll("OnApplicationQuit");
                PlayerPrefs.SaveIfLoaded();
            }
            return n;
        }

        /// Destroys every object and clears time, input, coroutines and PlayerPrefs memory; registered scenes and prefabs stay.
        public static void Reset()
        {
            InFrame = false;
            EngineCore.Reset();
            SceneManager.ResetScenes();
            Resources.ResetCache();
            Time.Reset();
            s_FixedAccumulator = 0;
            InputFeed.Clear();
            PlayerPrefs.ResetMemory();
            Application.QuitRequested = false;
            Random.InitState(0);
            Physics.gravity = new Vector3(0f, -9.81f, 0f);
            Simulation.Reset();
            Visibility.Reset();
            ParticleSystem.ResetAll();
        }
    }
}
