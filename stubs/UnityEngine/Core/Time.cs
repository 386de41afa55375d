// Stand-in for UnityEngine.Time: every frame is a fixed 1/30 s of game time.
namespace UnityEngine
{
    public static class Time
    {
        public const float FrameTime = 1f / 30f;
        static double s_Time, s_Unscaled;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float deltaTime { get { return FrameTime * timeScale; } }
        public static float unscaledDeltaTime { get { return FrameTime; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get { return (float)s_Time; } }
        public static float unscaledTime { get { return (float)s_Unscaled; } }
        /// <summary>
        /// This advances only in whole frames, the same as unscaledTime. In Unity it follows the
        /// real clock.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)s_Unscaled; } }
        public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelLoad); } }
        static double s_LevelLoad;
        internal static void LevelLoaded() { s_LevelLoad = s_Time; }
        internal static void Advance()
        {
            frameCount++;
            s_Time += FrameTime * timeScale;
            s_Unscaled += FrameTime;
        }
        internal static void Reset() { s_Time = s_Unscaled = s_LevelLoad = 0; frameCount = 0; timeScale = 1f; }
    }
}
