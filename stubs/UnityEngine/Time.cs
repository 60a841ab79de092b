// Stand-in for the Unity engine (UnityEngine): Time, advanced by the headless frame loop (simulated, deterministic).
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_time, s_unscaledTime, s_realtime, s_fixedTime, s_levelLoadTime;
        internal static float s_deltaTime, s_unscaledDeltaTime;
        static float s_timeScale = 1f;

        public static float time => (float)s_time;
        public static double timeAsDouble => s_time;
        public static float deltaTime => s_deltaTime;
        public static float unscaledTime => (float)s_unscaledTime;
        public static float unscaledDeltaTime => s_unscaledDeltaTime;
        public static float smoothDeltaTime => s_deltaTime;
        /// <summary>Sum of the frame loop's unscaled frame times (deterministic stand-in for the wall clock).</summary>
        public static float realtimeSinceStartup => (float)s_realtime;
        public static double realtimeSinceStartupAsDouble => s_realtime;
        public static float timeSinceLevelLoad => (float)(s_time - s_levelLoadTime);
        public static int frameCount => FrameLoop.Frame;
        public static float timeScale { get => s_timeScale; set => s_timeScale = value < 0 ? 0 : value; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime => (float)s_fixedTime;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static bool inFixedTimeStep => false;

        internal static void Advance(float dt)
        {
            s_unscaledDeltaTime = dt;
            s_deltaTime = dt * s_timeScale;
            s_time += s_deltaTime;
            s_fixedTime = s_time;
            s_unscaledTime += dt;
            s_realtime += dt;
        }
        internal static void ResetAll()
        {
            s_time = s_unscaledTime = s_realtime = s_fixedTime = s_levelLoadTime = 0;
            s_deltaTime = s_unscaledDeltaTime = 0;
            s_timeScale = 1f; fixedDeltaTime = 0.02f;
        }
    }
}
