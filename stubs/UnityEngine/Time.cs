// Stand-in for the Unity engine (UnityEngine): Time, advanced by the headless frame loop (simulated, deterministic).
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_time, s_unscaledTime, s_realtime;
        internal static float s_deltaTime, s_unscaledDeltaTime;
        static float s_timeScale = 1f;

        public static float time => (float)s_time;
        public static float deltaTime => s_deltaTime;
        public static float unscaledTime => (float)s_unscaledTime;
        public static float unscaledDeltaTime => s_unscaledDeltaTime;
        /// <summary>Sum of the frame loop's unscaled frame times (deterministic stand-in for the wall clock).</summary>
        public static float realtimeSinceStartup => (float)s_realtime;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance(float dt)
        {
            s_unscaledDeltaTime = dt;
            s_deltaTime = dt * s_timeScale;
            s_time += s_deltaTime;
            s_unscaledTime += dt;
            s_realtime += dt;
        }
        internal static void ResetAll()
        {
            s_time = s_unscaledTime = s_realtime = 0;
            s_deltaTime = s_unscaledDeltaTime = 0;
            s_timeScale = 1f; fixedDeltaTime = 0.02f;
        }
    }
}
